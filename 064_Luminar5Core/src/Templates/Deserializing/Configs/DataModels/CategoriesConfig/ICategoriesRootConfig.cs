/*
 * Top level of a categories config: a version number and the category entries.
 */
namespace Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;

public interface ICategoriesRootConfig
{
    double Version { get; }

    IReadOnlyCollection<ICategoryConfig> CategoriesCollection { get; }
}
