using Common.Core.Interfaces;
using Common.ExportDialog.DataModels;
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Logics;
using Common.Plugin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Common.ExportDialog.Models
{
  /// <summary>
  /// Exports images through their documents' export managers and tells the export callback when
  /// each file starts and ends.
  /// </summary>
  public class ExportDialogModel
  {
    private readonly IExportCallback _exportCallback;

    /// <summary> Asks whether an existing file is overwritten; without it the file is overwritten. </summary>
    public Func<bool> RequestOverwrite;

    public ExportDialogModel(IExportCallback exportCallback)
    {
      _exportCallback = exportCallback;
    }

    /// <summary>
    /// The path the export starts from: the image's own path, or its name in the pictures folder
    /// when the image has no file yet.
    /// </summary>
    public string GetFilePath(IExportInformationProvider infoProvider)
    {
      if (!string.IsNullOrEmpty(infoProvider?.OriginalImagePath))
      {
        return infoProvider.OriginalImagePath;
      }

      if (string.IsNullOrEmpty(infoProvider?.ExportFileName))
      {
        return null;
      }

      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), infoProvider.ExportFileName);
    }

    /// <summary> Tells the program that the dialog closed without an export. </summary>
    public void CloseDialog()
    {
      EventContainer.EventInstance.EventAggregator.GetEvent<CloseExportDialog>().Publish();
    }

    /// <summary> Exports one image; an existing file is kept unless the user allows the overwrite. </summary>
    public async Task ExportImage(IExportInformationProvider infoProvider, ExportParameters parameters, bool isPluginMode)
    {
      if (File.Exists(parameters.ExportFilePath) && RequestOverwrite != null && !RequestOverwrite())
      {
        return;
      }

      parameters.IsPluginMode = isPluginMode;
      await Export(infoProvider, parameters);
    }

    public async Task ExportImages(List<FileExportParameters> parameters)
    {
      foreach (FileExportParameters fileParameters in parameters)
      {
        await ExportImage(fileParameters.InfoProvider, fileParameters.Parameters, false);
      }
    }

    /// <summary>
    /// Exports the image as a TIFF for a plugin: into the temp folder, or over the image's own file
    /// for the host program. Returns the written path.
    /// </summary>
    public async Task<string> ExportImagePlugin(IExportInformationProvider infoProvider, bool useTempFolder)
    {
      string path = GetFilePath(infoProvider);
      ExportParameters parameters = new ExportParameters
      {
        ExportFileDirectoryPath = useTempFolder ? Path.GetTempPath() : Path.GetDirectoryName(path),
        FileFormat = FileFormats.TIFF,
        FilePathOriginalMiddle = infoProvider.OriginalImagePath,
        IsPluginMode = PluginManager.Instance.IsPluginMode
      };
      parameters.SetFileName(path);

      await Export(infoProvider, parameters);
      return parameters.ExportFilePath;
    }

    private async Task Export(IExportInformationProvider infoProvider, ExportParameters parameters)
    {
      string filePath = parameters.ExportFilePath;
      _exportCallback?.OnExportStarted(filePath);

      IExportManager exportManager = infoProvider.GetExportManager();
      if (exportManager != null)
      {
        TaskCompletionSource<bool> exported = new TaskCompletionSource<bool>();
        exportManager.ExportImage(parameters, () => exported.TrySetResult(true));
        await exported.Task;
      }

      _exportCallback?.OnExportFinished(filePath);
    }
  }
}
