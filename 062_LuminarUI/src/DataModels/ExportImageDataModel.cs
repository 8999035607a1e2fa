using Common.Core.Interfaces;
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using System.Threading;
using Luminar.UI.Enums;

namespace Luminar.UI.DataModels;

/// <summary>
/// Provides base export params
/// </summary>
public class ExportImageDataModel
{
    private readonly System.Action _exportFinished;

    /// <summary>
    /// Describes image for export
    /// </summary>
    public IExportImageInfo ExportImageInfo { get; set; }

    /// <summary>
    /// Provides correct information of exported photo/photos
    /// </summary>
    public IExportInformationProvider InfoProvider { get; set; }

    /// <summary>
    /// Describes parameters of exported photo/photos
    /// </summary>
    public ExportParameters Parameters { get; set; }

    public CancellationToken Token { get; set; }

    /// <summary>
    /// Notifies if export is called in plugin mode
    /// </summary>
    public bool IsPluginMode { get; set; }

    /// <summary>
    /// Export metrics
    /// </summary>
    public ExportMetrics Metrics { get; set; }

    /// <summary>
    /// For exporting from context menu (exporting from context menu should be without dialog, so we need to know is the image actually exported)
    /// </summary>
    public bool IsSaved { get; set; }

    /// <summary>
    /// exportFinished is optional; when it is null, RaiseExportFinished does nothing.
    /// </summary>
    public ExportImageDataModel(IExportImageInfo exportImageInfo,
                                IExportInformationProvider infoProvider,
                                ExportParameters parameters,
                                CancellationToken token,
                                bool isPluginMode,
                                System.Action exportFinished = null)
    {
        ExportImageInfo = exportImageInfo;
        InfoProvider = infoProvider;
        Parameters = parameters;
        Token = token;
        IsPluginMode = isPluginMode;
        _exportFinished = exportFinished;
    }

    /// <summary>
    /// Runs the callback passed to the constructor, if one was given.
    /// </summary>
    public void RaiseExportFinished()
    {
        _exportFinished?.Invoke();
    }
}
