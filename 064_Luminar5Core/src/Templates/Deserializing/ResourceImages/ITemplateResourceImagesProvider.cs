/*
 * Loads template images: large and small collection images and a template image, each from a
 * directory, plus a category image found by Guid string. Each task may yield null.
 */
using System.IO.Abstractions;
using Common.Infrastructure.Images;

namespace Luminar5.Core.Templates.Deserializing.ResourceImages;

public interface ITemplateResourceImagesProvider
{
    Task<LazyImageControl?> GetTemplateCollectionBigImageAsync(IDirectoryInfo directoryInfo);

    Task<LazyImageControl?> GetTemplateCollectionSmallImageAsync(IDirectoryInfo directoryInfo);

    Task<LazyImageControl?> GetTemplateImageAsync(IDirectoryInfo directoryInfo);

    Task<LazyImageControl?> GetCategoryImageAsync(string guid);
}
