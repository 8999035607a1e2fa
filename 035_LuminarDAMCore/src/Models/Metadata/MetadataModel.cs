/*
 * Reads EXIF metadata from image files, copies it onto the image models and writes it to the
 * database, and drops images whose metadata cannot be read or whose size is unsupported. The
 * GetIs...Needed checks register an image with ImageMetadataUpdateProvider under a short or full
 * key, and the private readers clear that key after reading. The per-model fill methods only
 * collect results into an UpdateImageMetadataModel, which UpdateMetadataQueue later applies in
 * groups through UpdateImagesExif and RemoveImages. FillImagesMetadata and the single-image
 * methods write straight away. Only short reads update the raw flag.
 */
using Common.Core.Extensions;
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Converters;
using Luminar.DAM.Core.Extensions;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Providers;
using MiplWrapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luminar.DAM.Core.Models.Metadata
{
  /// <summary>
  /// Model to update exif metadata.
  /// </summary>
  public class MetadataModel
  {
    /// <summary>
    /// The count of images to update by iteration.
    /// </summary>
    public const int CountItemsByIteration = 100;
    private readonly IDBManager _dbManager;
    private readonly IImagesManager _imagesManager;
    private readonly IExifLoader _exifLoader;
    private readonly ImageMetadataUpdateProvider _imageMetadataUpdateProvider;
    private readonly ImageModelEventsGroup _imageModelEvents;
    /// <summary>
    /// Receives the path of every dropped image through AddFileToHash.
    /// </summary>
    private readonly IFilePathsModel _blackListManager;

    public MetadataModel(IDBManager dbManager, IImagesManager imagesManager, IExifLoader exifLoader, IEventMediatorContainer mediatorContainer, IFilePathsModel blackListManager)
    {
      _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
      _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
      _exifLoader = exifLoader.OrThrowIfNull(nameof(exifLoader));
      _blackListManager = blackListManager;
      // Tracks which images have a short or full metadata read pending. It is shared by the
      // GetIs...Needed checks and the private readers.
      _imageMetadataUpdateProvider = new ImageMetadataUpdateProvider();
      _imageModelEvents = mediatorContainer.GetEvents<ImageModelEventsGroup>();
    }

    /// <summary>
    /// Get if short metadata update is needed.
    /// </summary>
    /// <param name="imageModel">The image model.</param>
    /// <returns>True if needed.</returns>
    public bool GetIsShortMetadataUpdateNeeded(IDAMImageModel imageModel)
    {
      // The provider is touched only when the short metadata is invalid. The key added here is
      // cleared again in GetImageShortExivAttributes.
      return ImageExivHelper.GetShortMetadataIsInvalid(imageModel) && _imageMetadataUpdateProvider.TryAddUpdatingImages(imageModel.Guid, FilePathsModel.ShortExivExpand);
    }

    /// <summary>
    /// Get if full metadata update is needed.
    /// </summary>
    /// <param name="imageModel">The image model.</param>
    /// <returns>True if needed.</returns>
    public bool GetIsFullMetadataUpdateNeeded(IDAMImageModel imageModel)
    {
      return ImageExivHelper.GetFullMetadataIsInvalid(imageModel) && _imageMetadataUpdateProvider.TryAddUpdatingImages(imageModel.Guid, FilePathsModel.FullExivExpand);
    }

    /// <summary>
    /// Reload image metadata.
    /// </summary>
    /// <param name="imageModel">The image model.</param>
    public void ReloadImageMetadata(IDAMImageModel imageModel)
    {
      // Uses the short read, unlike FillImageMetadata, which uses the full read. Nothing is
      // written when the read yields null.
      DBExivImgAttribWrapper exivAttributes = GetImageShortExivAttributes(imageModel);

      SetImageMetadata(imageModel, exivAttributes);
    }

    /// <summary>
    /// Fill image metadata.
    /// </summary>
    /// <param name="imageModel">The image model.</param>
    public void FillImageMetadata(IDAMImageModel imageModel)
    {
      DBExivImgAttribWrapper exivAttributes = GetImageExivAttributes(imageModel);

      SetImageMetadata(imageModel, exivAttributes);
    }

    /// <summary>
    /// Fill video metadata.
    /// </summary>
    /// <param name="imageModel">The image model.</param>
    public void FillVideoMetadata(IDAMImageModel imageModel)
    {
      // Videos get no file read: their existing attributes are written as they are, and nothing
      // happens when those attributes are null.
      SetImageMetadata(imageModel, imageModel.ImageAttributesModel?.ExivAttributes);
    }

    /// <summary>
    /// Fills images metadata.
    /// </summary>
    /// <param name="model">The model to update.</param>
    public void FillImagesShortMetadata(UpdateImageMetadataModel model)
    {
      // Collects results into model.ImageExifs and model.ImagesToRemove without touching the
      // database. On cancellation it returns with the lists filled so far.
      foreach (IDAMImageModel imageModel in model.Model)
      {
        if (model.Token.IsCancellationRequested)
        {
          return;
        }
        // Images whose short metadata is valid, or whose path is unreachable, are skipped and
        // produce no entry.
        if (ImageExivHelper.GetShortMetadataIsInvalid(imageModel) &&
            imageModel.GetIsPathAccessible())
        {
          DBExivImgAttribWrapper exivAttributes = GetImageShortExivAttributes(imageModel);

          // Non-video images that are unreadable or unsupported are marked for removal, and their
          // path is added to the blacklist hash. Videos fall through and still get an entry; its
          // attributes are null, since the short read fills only non-video images.
          if (exivAttributes == null ||
            !ImportHelper.IsFileSupported(imageModel.Width, imageModel.Height))
          {
            if (!imageModel.IsVideo)
            {
              model.ImagesToRemove.Add(imageModel);
              _blackListManager.AddFileToHash(imageModel.GetImagePath());
              continue;
            }
          }

          // Carries the catalog node so UpdateMetadataArg.CanUpdate can tell whether that node was
          // removed.
          UpdateMetadataArg imageExifModel =
            new(imageModel, new SetImageExivDTO(imageModel.DBImage, exivAttributes), model.CatalogNode);
          model.ImageExifs.Add(imageExifModel);
        }
      }
    }

    /// <summary>
    /// Fills images metadata.
    /// </summary>
    /// <param name="model">The model to update.</param>
    public void FillImagesFullMetadata(UpdateImageMetadataModel model)
    {
      // Same flow as FillImagesShortMetadata, but with the full-metadata validity check and the
      // full read.
      foreach (IDAMImageModel imageModel in model.Model)
      {
        if (model.Token.IsCancellationRequested)
        {
          return;
        }
        if (ImageExivHelper.GetFullMetadataIsInvalid(imageModel) &&
            imageModel.GetIsPathAccessible())
        {
          DBExivImgAttribWrapper exivAttributes = GetImageExivAttributes(imageModel);

          if (exivAttributes == null ||
            !ImportHelper.IsFileSupported(imageModel.Width, imageModel.Height))
          {
            if (!imageModel.IsVideo)
            {
              model.ImagesToRemove.Add(imageModel);
              _blackListManager.AddFileToHash(imageModel.GetImagePath());
              continue;
            }
          }

          UpdateMetadataArg imageExifModel =
            new(imageModel, new SetImageExivDTO(imageModel.DBImage, exivAttributes), model.CatalogNode);
          model.ImageExifs.Add(imageExifModel);
        }
      }
    }

    /// <summary>
    /// Fills images metadata.
    /// </summary>
    /// <param name="imageModels">The image models to update.</param>
    public void FillImagesMetadata(IEnumerable<IDAMImageModel> imageModels)
    {
      List<IDAMImageModel> imagesToRemove = new();

      List<UpdateMetadataArg> imageExifs = new();
      // Videos are filtered out here, so every image that fails the checks below is removed.
      foreach (IDAMImageModel imageModel in imageModels.Where(x => !x.IsVideo))
      {
        DBExivImgAttribWrapper exivAttributes = GetImageExivAttributes(imageModel);

        if (exivAttributes == null ||
            !ImportHelper.IsFileSupported(imageModel.Width, imageModel.Height))
        {
          if (!imageModel.IsVideo)
          {
            imagesToRemove.Add(imageModel);
            _blackListManager.AddFileToHash(imageModel.GetImagePath());
            continue;
          }
        }

        // No catalog node is given, so CanUpdate on these entries always returns true.
        UpdateMetadataArg model = new(imageModel, new SetImageExivDTO(imageModel.DBImage, exivAttributes), null);
        imageExifs.Add(model);
      }

      // Written right away at medium priority. Unlike UpdateImagesExif, no ExivDataUpdated event
      // is pushed.
      _ = _dbManager.SetImagesMetadata(imageExifs.Select(x => x.SetImageExivDTO), SubPriorityEnum.Medium);

      if (imagesToRemove.HasItems())
      {
        // Removal runs only after the metadata of the remaining images has been written.
        _ = _imagesManager.RemoveImagesFromCatalogImmediately(imagesToRemove, false);
      }
    }

    /// <summary>
    /// Remove the images.
    /// </summary>
    /// <param name="imagesToRemove">Images to remove.</param>
    public void RemoveImages(List<IDAMImageModel> imagesToRemove)
    {
      if (imagesToRemove != null && imagesToRemove.HasItems())
      {
        _ = _imagesManager.RemoveImagesFromCatalogImmediately(imagesToRemove, false);
      }
    }

    /// <summary>
    /// Updates images exif.
    /// </summary>
    public void UpdateImagesExif(List<UpdateMetadataArg> imageExifs)
    {
      if (imageExifs != null && imageExifs.HasItems())
      {
        // A high-priority write, then one event carrying all the updated image models.
        _ = _dbManager.SetImagesMetadata(imageExifs.Select(x => x.SetImageExivDTO), SubPriorityEnum.High);
        IEnumerable<IDAMImageModel> models = imageExifs.Select(x => x.ImageModel);
        _ = _imageModelEvents.ExivDataUpdated.Push(models.ToExtendedReadOnly());
      }
    }

    private DBExivImgAttribWrapper GetImageShortExivAttributes(IDAMImageModel imageModel)
    {
      DBExivImgAttribWrapper exivAttributes = null;
      // Nothing is read for an inaccessible image, and its short key stays in the provider. For an
      // accessible image the key is cleared whether or not the read succeeded, videos included.
      if (imageModel.GetIsImageAccessible())
      {
        ImageAttributesModel imageAttributesModel = imageModel.ImageAttributesModel;

        System.IO.FileInfo file = new(FileSystemHelper.GetLongPath(imageModel.GetImagePath()));

        if (!imageModel.IsVideo)
        {
          // A null result leaves the attributes untouched and makes the method return null, which
          // callers treat as an unreadable file.
          ImageMetadata metadata = ExivAttributesHelper.GetImageMetadataDTO(_exifLoader, file);

          if (metadata != null)
          {
            // Attributes are filled first, and ExivAttributes is read last, after the rating, raw
            // flag and size have been applied.
            imageAttributesModel.FillMetadata(metadata.Attributes);
            imageAttributesModel.UpdateImageDateTime();
            SetRatingByExifData(imageModel, metadata.Attributes.Rating);
            UpdateIsRaw(imageModel, metadata.Attributes.IsRaw);
            UpdateImageSize(imageModel, metadata.Width, metadata.Height);
            exivAttributes = imageAttributesModel.ExivAttributes;
          }
        }

        _ = _imageMetadataUpdateProvider.RemoveUpdatedImage(imageModel.Guid, FilePathsModel.ShortExivExpand);
      }

      return exivAttributes;
    }

    private DBExivImgAttribWrapper GetImageExivAttributes(IDAMImageModel imageModel)
    {
      DBExivImgAttribWrapper exivAttributes = null;
      // Videos are never read here, so full reads return null for them and their full key is not
      // cleared.
      if (imageModel.GetIsImageAccessible() && !imageModel.IsVideo)
      {
        ImageAttributesModel imageAttributesModel = imageModel.ImageAttributesModel;

        string imagePath = FileSystemHelper.GetLongPath(imageModel.GetImagePath());

        // A null result leaves the model unchanged and makes the method return null.
        ExifDataWrapper metadata = _exifLoader.ReadMetadata(imagePath, true);
        if (metadata != null)
        {
          imageAttributesModel.FillMetadata(metadata);
          imageAttributesModel.UpdateImageDateTime();
          SetRatingByExifData(imageModel, metadata.Rating);
          UpdateImageSize(imageModel, metadata.Width, metadata.Height);
          exivAttributes = imageAttributesModel.ExivAttributes;
        }

        _ = _imageMetadataUpdateProvider.RemoveUpdatedImage(imageModel.Guid, FilePathsModel.FullExivExpand);
      }

      return exivAttributes;
    }

    private void SetRatingByExifData(IDAMImageModel imageModel, float exifRating)
    {
      // Only fills an empty rating, so an image that is already rated keeps its rating.
      // Convert.ToInt32 rounds to the nearest integer with ties to even: 3.6 becomes 4 and 2.5
      // becomes 2.
      if (imageModel.Rating == 0 && exifRating > 0)
      {
        _ = _imagesManager.SetImagesRatingAttribute(imageModel.ToSingleItemList(), Convert.ToInt32(exifRating), false);
      }
    }

    private void UpdateImageSize(IDAMImageModel imageModel, int width, int height)
    {
      // Zero counts as unknown and keeps the stored value. For example, width 6000 with height 0
      // updates only the width.
      if (width != 0)
      {
        imageModel.DBImage.Width = width;
      }
      if (height != 0)
      {
        imageModel.DBImage.Height = height;
      }
    }

    private void UpdateIsRaw(IDAMImageModel imageModel, bool isRaw)
    {
      // Does nothing when the database image has no attributes object.
      if (imageModel.DBImage.ExivAttributes != null)
      {
        imageModel.DBImage.ExivAttributes.IsRaw = isRaw;
      }
    }

    private void SetImageMetadata(IDAMImageModel imageModel, DBExivImgAttribWrapper exivAttributes)
    {
      // Skipped when either argument is null, so failed reads write nothing.
      if (exivAttributes != null && imageModel != null)
      {
        _ = _dbManager.SetImageMetadata(imageModel.DBImage, exivAttributes);
      }
    }
  }
}
