using System.IO.Abstractions;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Deserializing;

/// <summary>
/// Builds template models from folders and config files.
/// </summary>
public interface ITemplatesDeserializer
{
    /// <summary>
    /// Yields categories as they are built; both overloads take the categories config file.
    /// </summary>
    IAsyncEnumerable<INewTemplateCategoryModel> CreateCategoriesAsync(string folderPath, IFileInfo categoriesConfigFile);

    IAsyncEnumerable<INewTemplateCategoryModel> CreateCategoriesAsync(IDirectoryInfo directory, IFileInfo categoriesConfigFile);

    ValueTask<INewTemplateModel?> GetUserTemplateAsync(IDirectoryInfo directoryInfo);

    ValueTask<INewTemplateModel?> GetLegacyTemplateAsync(IDirectoryInfo directoryInfo);

    /// <summary>
    /// Creates a preset from serialized data and saves it under the given directory.
    /// </summary>
    ValueTask<INewTemplateModel?> CreatePresetFromDataAsync(string presetData, string saveDirectoryPath);

    /// <summary>
    /// order sets the collection's position (after the listed ones when not given); null when the
    /// directory holds no collection.
    /// </summary>
    ValueTask<INewTemplateCollectionModel?> GetTemplateCollectionAsync(IDirectoryInfo directoryInfo, int order = int.MaxValue);
}
