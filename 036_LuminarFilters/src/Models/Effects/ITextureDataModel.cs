using System;
using Common.Core.DataModels;

namespace Luminar.Filters.Models.Effects
{
    /// <summary>
    /// An effect whose value is a texture file path, with the texture's "category:name" kept as
    /// optional data.
    /// </summary>
    public interface ITextureDataModel
    {
        event Action ValueChanged;

        string Name { get; }

        string ParamName { get; }

        string EffectName { get; }

        string Value { get; }

        string OptionalDataInfo { get; }

        string GetParentFilterName();

        /// <summary>
        /// Makes the resource the effect's texture, with a history step unless told otherwise.
        /// </summary>
        void UpdateTexture(ResourceInfo resourceInfo, bool saveToHistory = true);
    }
}
