/*
 * One category entry: the shared config fields, an integer modification date and the strings
 * naming its collections.
 */
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.Base;

namespace Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;

public interface ICategoryConfig : IConfig
{
    int ModificationDate { get; }

    List<string> Collections { get; }
}
