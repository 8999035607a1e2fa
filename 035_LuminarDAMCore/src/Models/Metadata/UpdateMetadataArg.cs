/*
 * Pairs an image model with the exif DTO to write for it and with the catalog node it came from,
 * so CanUpdate can report whether that node has since been removed.
 */
using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Models.Metadata
{
  /// <summary>
  /// The class that contains all the data that must be set to the image.
  /// </summary>
  public class UpdateMetadataArg
  {
    /// <summary>
    /// Null when the entry is built without a node, as FillImagesMetadata does.
    /// </summary>
    private readonly ICatalogNodeModel _catalogNode;

    /// <summary>
    /// Gets the image model.
    /// </summary>
    public IDAMImageModel ImageModel { get; }

    /// <summary>
    /// Gets the image exif dto.
    /// </summary>
    public SetImageExivDTO SetImageExivDTO { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateMetadataArg"/> class.
    /// </summary>
    /// <param name="imageModel">The image model.</param>
    /// <param name="setImageExivDTO">The exif dto.</param>
    /// <param name="catalogNode">The catalog node.</param>
    public UpdateMetadataArg(IDAMImageModel imageModel, SetImageExivDTO setImageExivDTO, ICatalogNodeModel catalogNode)
    {
      ImageModel = imageModel;
      SetImageExivDTO = setImageExivDTO;
      _catalogNode = catalogNode;
    }

    /// <summary>
    /// Indicated whether current model is able to update.
    /// </summary>
    /// <returns>True if the model can be updated, otherwise - false.</returns>
    public bool CanUpdate()
    {
      // A missing node never blocks the update. Otherwise the node's IsRemoved flag is read at the
      // time of the call.
      return _catalogNode is null || !_catalogNode.IsRemoved;
    }
  }
}
