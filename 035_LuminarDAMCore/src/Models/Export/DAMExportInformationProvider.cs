using System.IO;
using Common.Core.Interfaces;
using Common.Infrastructure.Models.FlipRotate;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Models.Export;

/// <summary>
/// What an export needs to know about a catalogue image. The image is rendered through its
/// composer, which applies its turn and edits, so it has no export manager and no turn of its own.
/// </summary>
public class DAMExportInformationProvider : IExportInformationProvider
{
    public DAMExportInformationProvider(IDAMImageModel imageModel, IDAMPathsProvider pathsProvider, IDAMCatalogPathsProvider catalogPathsProvider = null)
    {
        ImageModel = imageModel;
    }

    public IDAMImageModel ImageModel { get; }

    public string OriginalImageGuid => ImageModel.Guid;

    public string OriginalImagePath => ImageModel.GetImagePath();

    /// <summary>
    /// The image's file name without its extension.
    /// </summary>
    public string ExportFileName => Path.GetFileNameWithoutExtension(ImageModel.GetFileName());

    public int OriginalImageWidth => ImageModel.Width;

    public int OriginalImageHeight => ImageModel.Height;

    public int Rating => ImageModel.Rating;

    public FlipRotateInfo FlipRotateInfo => null;

    public IExportManager GetExportManager() => null;

    /// <summary>
    /// The image belongs to the catalogue, not to the provider.
    /// </summary>
    public void Dispose()
    {
    }
}
