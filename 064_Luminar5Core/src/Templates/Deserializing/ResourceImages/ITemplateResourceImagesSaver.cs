/*
 * Saves a template's image into its directory; the image may be null, and the task reports
 * success.
 */
using System.IO.Abstractions;
using Common.Infrastructure.Images;

namespace Luminar5.Core.Templates.Deserializing.ResourceImages;

public interface ITemplateResourceImagesSaver
{
    Task<bool> SaveTemplateImageAsync(IImageControl? image, IDirectoryInfo templateDir);
}
