/*
 * Carries one batch of images through a metadata update. UpdateMetadataQueue calls UpdateExiv,
 * which has MetadataModel fill short or full metadata into ImageExifs and ImagesToRemove and then
 * runs the AfterUpdate callback. The queue afterwards reads those two lists, so they act as the
 * output of the call. The token and the catalog node decide whether the batch still applies.
 */
using Luminar.DAM.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Luminar.DAM.Core.Models.Metadata
{
  /// <summary>
  /// Image models to update.
  /// </summary>
  public class UpdateImageMetadataModel
  {
    /// <summary>
    /// When this is null, CanUpdate returns false and UpdateExiv does nothing.
    /// </summary>
    private readonly MetadataModel _exivUpdateModel;

    /// <summary>
    /// Gets the model.
    /// </summary>
    /// <value>
    /// The model.
    /// </value>
    public IEnumerable<IDAMImageModel> Model { get; }

    /// <summary>
    /// Gets the token.
    /// </summary>
    /// <value>
    /// The token.
    /// </value>
    public CancellationToken Token { get; }

    /// <summary>
    /// The action to execute after update models.
    /// </summary>
    public Action<CancellationToken> AfterUpdate { get; }

    /// <summary>
    /// Image exif list.
    /// </summary>
    public List<UpdateMetadataArg> ImageExifs { get; }

    /// <summary>
    /// Images to remove list.
    /// </summary>
    public List<IDAMImageModel> ImagesToRemove { get; }

    /// <summary>
    /// The catalog node.
    /// </summary>
    public ICatalogNodeModel CatalogNode { get; }

    /// <summary>
    /// Gets if This is needed full exif update.
    /// </summary>
    public bool IsFullExifNeeded { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateImageMetadataModel"/> class.
    /// </summary>
    /// <param name="model">The image models.</param>
    /// <param name="exivUpdateModel">The update model.</param>
    /// <param name="token">The cancelaltion token.</param>
    /// <param name="catalogNode">The catalog node.</param>
    /// <param name="isFullExifNeeded">if set to <c>true</c> [is full exif needed].</param>
    /// <param name="action">The action to call after update.</param>
    public UpdateImageMetadataModel(IEnumerable<IDAMImageModel> model, MetadataModel exivUpdateModel, CancellationToken token, ICatalogNodeModel catalogNode, Action<CancellationToken> action, bool isFullExifNeeded = false)
    {
      Model = model;
      Token = token;
      _exivUpdateModel = exivUpdateModel;
      AfterUpdate = action;
      CatalogNode = catalogNode;
      IsFullExifNeeded = isFullExifNeeded;

      // Both lists start empty and only the fill methods add to them. Calling UpdateExiv twice
      // appends the same images again.
      ImageExifs = new List<UpdateMetadataArg>();
      ImagesToRemove = new List<IDAMImageModel>();
    }

    /// <summary>
    /// Indicated whether current model is able to update.
    /// </summary>
    /// <returns>True if the model can be updated, otherwise - false.</returns>
    public bool CanUpdate() => _exivUpdateModel != null && (CatalogNode is null || !CatalogNode.IsRemoved);

    /// <summary>
    /// Update the exiv metadata for the image model.
    /// </summary>
    public void UpdateExiv()
    {
      // Checked once before filling; the fill methods also check the token for each image.
      if (!Token.IsCancellationRequested && CanUpdate())
      {
        if (IsFullExifNeeded)
        {
          _exivUpdateModel.FillImagesFullMetadata(this);
        }
        else
        {
          _exivUpdateModel.FillImagesShortMetadata(this);
        }

        // Runs whenever the fill ran, even if the token was cancelled partway through it.
        AfterUpdate?.Invoke(Token);
      }
    }
  }
}
