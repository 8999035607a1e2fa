/*
 * Checks how the preview switches which images are visible: by default only the edited image
 * shows, quick compare shows the original alone, and removing quick compare restores whichever
 * state came before it, compare or default.
 */
using Luminar.PreviewImage.ViewModels;
using Xunit;

namespace Tests.LuminarPreviewImage
{
    public class CompareVisibilityViewModelTests
    {
        [Fact]
        public void QuickCompare_ShowsTheOriginalAlone_ThenReturnsToTheViewItCameFrom()
        {
            var viewModel = new CompareVisibilityViewModel(null);
            Assert.True(viewModel.ImageIsVisible);
            Assert.False(viewModel.OriginalImageIsVisible || viewModel.SplitterImageIsVisible);

            viewModel.SetCompareVisibility();
            viewModel.SetQuickCompareVisibility();
            Assert.True(viewModel.OriginalImageIsVisible);
            Assert.False(viewModel.ImageIsVisible || viewModel.SplitterImageIsVisible);

            viewModel.RemoveQuickCompareVisibility();
            Assert.True(viewModel.ImageIsVisible && viewModel.OriginalImageIsVisible && viewModel.SplitterImageIsVisible);

            // In the second round quick compare starts from the default state, so removing it must
            // bring back the default and not the compare state of the first round.
            viewModel.SetDefaultVisibility();
            viewModel.SetQuickCompareVisibility();
            viewModel.RemoveQuickCompareVisibility();
            Assert.True(viewModel.ImageIsVisible);
            Assert.False(viewModel.OriginalImageIsVisible || viewModel.SplitterImageIsVisible);
        }
    }
}
