/*
 * Packs a texture's category and name into one "category:name" string and unpacks it again.
 * GetResourceInfo rebuilds a ResourceInfo from a texture data model, taking its Value as the file
 * path and splitting its optional data into name and category. Both parts come back null when the
 * string is null, empty or has no colon.
 */
using Common.Core.DataModels;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models.Effects;

namespace Luminar.Filters.Helpers;

public static class TexturesOptionalDataHelper
{
    public static string GetOptionalDataInfo(ResourceInfo resourceInfo)
    {
        return $"{resourceInfo.Category}:{resourceInfo.Name}";
    }

    public static string GetOptionalDataInfo(this ITextureItem textureItem)
    {
        return $"{textureItem.Category}:{textureItem.Name}";
    }

    public static ResourceInfo GetResourceInfo(ITextureDataModel dataModel)
    {
        var optionalDataInfo = dataModel.OptionalDataInfo;
        var texturePath = dataModel.Value;
        var category = GetCategory(optionalDataInfo);
        var textureName = GetName(optionalDataInfo);
        return new ResourceInfo(texturePath, textureName, category);
    }

    public static string GetName(this string optionalDataInfo)
    {
        if (!IsValidData(optionalDataInfo))
        {
            return null;
        }

        return CreateName(optionalDataInfo);
    }

    private static string GetCategory(string optionalDataInfo)
    {
        if (!IsValidData(optionalDataInfo))
        {
            return null;
        }

        return CreateCategory(optionalDataInfo);
    }

    /// <summary>
    /// Splitting happens at the first colon only, so "a:b:c" gives category "a" and name "b:c".
    /// </summary>
    private static string CreateName(string optionalDataInfo)
    {
        var position = optionalDataInfo.IndexOf(':') + 1;
        return optionalDataInfo.Remove(0, position);
    }

    private static string CreateCategory(string optionalDataInfo)
    {
        var position = optionalDataInfo.IndexOf(':');
        return optionalDataInfo.Remove(position);
    }

    private static bool IsValidData(string optionalDataInfo)
    {
        return !string.IsNullOrEmpty(optionalDataInfo) && optionalDataInfo.Contains(':');
    }
}
