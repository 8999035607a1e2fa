/*
 * Checks SearchRangeDataModel's display text and threshold for two ranges.
 */
using Luminar.DAM.PreferencesDialog.DataModels;
using Xunit;

namespace Tests.SydalinDAMPreferencesDialog
{
    public class SearchRangeDataModelTests
    {
        [Fact]
        public void SearchRange_ShowsItsDescriptionOrName_AndHoldsItsThresholdInThousandths()
        {
            var recommended = new SearchRangeDataModel(SearchRangeEnum.Default);
            var narrow = new SearchRangeDataModel(SearchRangeEnum.Narrow);

            // Default shows its description text, while Narrow shows its name.
            Assert.Equal("Default (Recommended)", recommended.Description);
            // The threshold is a float: 0.755 for Default and 0.751 for Narrow.
            Assert.Equal(0.755f, recommended.Value);
            Assert.Equal("Narrow", narrow.Description);
            Assert.Equal(0.751f, narrow.Value);
        }
    }
}
