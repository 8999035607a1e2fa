/*
 * Wraps an IEdit and exposes it through IEditModel. Most properties read through to the wrapped
 * edit on every access, so they follow its later changes. FilterType and IsRaw are worked out once
 * in the constructor from the edit's name and stay fixed after that.
 */
using Common.ImageProcessing.Base.Edits;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using System.Collections.Generic;

namespace Luminar5.Core.Layers
{
    public class EditModel : IEditModel
    {
        /// <summary>
        /// These four names are matched in the switch below by exact, case-sensitive string
        /// equality.
        /// </summary>
        private const string RawDevelopEdit = "DefaultEffectsRAW";
        private const string RawDenoiseEdit = "DenoiseAIRaw";
        private const string EraseEdit = "ERASE";
        private const string CloneEdit = "CLONE";
        private readonly IEdit _edit;

        private FilterType _filterType;
        private bool _isRaw;

        public string Id => _edit.Id;

        public bool IsCurrent => _edit.IsCurrent;


        public bool IsReseted => _edit.IsReseted;

        public FilterType FilterType => _filterType;

        public IReadOnlyCollection<PrettyName> PrettyNames => _edit.PrettyNames;

        public bool HasMask => _edit.HasMask;

        public bool IsRaw => _isRaw;

        public bool IsLocked => _edit.IsLocked;

        public EditModel(IEdit edit)
        {
            _edit = edit;
            // This runs before IsRawEdit, and the two do not depend on each other. A name can
            // count as raw here even when its FilterType is not RAW; "DenoiseAIRaw" maps to
            // DenoiseAi.
            _filterType = GetFilterTypeByEditName(edit.Name);
            _isRaw = IsRawEdit(edit);
        }

        private bool IsRawEdit(IEdit edit)
        {
            // The name is lowercased first, so "raw" matches anywhere in it in any casing. Both
            // "DefaultEffectsRAW" and "DenoiseAIRaw" count as raw.
            return edit.Name.ToLower().Contains("raw");
        }

        private static FilterType GetFilterTypeByEditName(string name)
        {
            FilterType result;


            // The two raw edit names and the erase and clone tools' edit names are mapped
            // explicitly. All other names go through ToFilterType.
            switch (name)
            {
                case RawDevelopEdit:
                    result = FilterType.RAW;
                    break;
                case RawDenoiseEdit:
                    result = FilterType.DenoiseAi;
                    break;
                case EraseEdit:
                    result = FilterType.FeatheringBrush;
                    break;
                case CloneEdit:
                    result = FilterType.ParagonCloneStamp;
                    break;
                default:
                    // The ToFilterType extension resolves every name that none of the four
                    // explicit cases catches.
                    result = name.ToFilterType();
                    break;
            }

            return result;
        }
    }
}
