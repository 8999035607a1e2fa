/*
 * Stores a picked texture, with the file path as the value and its "category:name" pair as
 * optional data. UpdateTexture ignores a null resource or an empty path. Otherwise it sets the
 * optional data and raises the user-change notice before UpdateValue, passing true as the third
 * argument.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Luminar.Filters.Helpers;

namespace Luminar.Filters.Models.Effects;

public class TextureDataModel : OptionalDataModel<string>, ITextureDataModel
{
    public TextureDataModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
    }

    public void UpdateTexture(ResourceInfo resourceInfo, bool saveToHistory = true)
    {
        var texturePath = resourceInfo?.FilePath;
        if (resourceInfo == null || string.IsNullOrEmpty(texturePath))
        {
            return;
        }

        var optionalDataInfo = TexturesOptionalDataHelper.GetOptionalDataInfo(resourceInfo);
        SetOptionalDataInfo(optionalDataInfo);
        RaiseUserChangedValue();
        UpdateValue(texturePath, saveToHistory, true);
    }
}
