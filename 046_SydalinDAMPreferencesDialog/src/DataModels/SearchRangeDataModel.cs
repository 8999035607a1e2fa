/*
 * Pairs each search range option with a translated label and a fractional value. The constructor
 * passes the option's description text through the translator and scales the option's integer code
 * down by a thousand.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Localizer.Helpers;
using System.ComponentModel;

namespace Luminar.DAM.PreferencesDialog.DataModels
{
    public class SearchRangeDataModel
    {
        public SearchRangeEnum SearchRangeType { get; }

        public string Description { get; }

        public float Value { get; }

        public SearchRangeDataModel(SearchRangeEnum searchRangeType)
        {
            SearchRangeType = searchRangeType;
            
            Description = TranslatorExtension.Translate(searchRangeType.GetDescription());
            // The float divisor keeps the fraction instead of truncating to zero. For example,
            // Default (755) gives 0.755 and VeryBroad (767) gives 0.767.
            Value = (int)searchRangeType / 1000f;
        }
    }
    public enum SearchRangeEnum
    {
        [Description("Very Narrow")]
        VeryNarrow = 746,
        Narrow = 751,
        [Description("Default (Recommended)")]
        Default = 755,
        Broad = 761,
        [Description("Very Broad")]
        VeryBroad = 767,
    }
}
