/*
 * Declares three ways to create user templates: from a name and image, from preset data saved to a
 * directory, or synchronously by name.
 */
using Common.Infrastructure.Images;

using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.UserTemplates
{
    public interface ITemplatesCreator
    {
        Task<INewTemplateModel> CreateNewTemplateAsync(string name, LazyImageControl lazyImage);

        Task<INewTemplateModel> CreateTemplateModelFromDataAsync(string presetData, string saveDirectoryPath);

        void CreateTemplate(string name);
    }
}
