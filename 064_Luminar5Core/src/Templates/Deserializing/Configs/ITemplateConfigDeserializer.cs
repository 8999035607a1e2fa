/*
 * Reads a collection config from a directory and the categories config from a file. Either result
 * may be null, and GetCategoriesConfig's task itself may also be null.
 */
using System.IO.Abstractions;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;

namespace Luminar5.Core.Templates.Deserializing.Configs;

public interface ITemplateConfigDeserializer
{
    Task<ICollectionConfig?> GetCollectionConfigAsync(IDirectoryInfo directoryInfo);

    Task<ICategoriesRootConfig?>? GetCategoriesConfig(IFileInfo categoriesConfigFile);
}
