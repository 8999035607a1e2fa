/*
 * Checks that the compare visibility view model, after quick compare is started twice from split
 * compare and removed once, returns to split compare with the splitter, original and image all
 * visible.
 */
using Common.GLImageView.ViewModels;
using Xunit;

namespace Tests.CommonGLImageView
{
    public class CompareVisibilityViewModelTests
    {
        [Fact]
        public void RepeatedQuickCompareStart_KeepsTheSplitCompareToReturnTo()
        {
            var viewModel = new CompareVisibilityViewModel(null);
            viewModel.SetCompareVisibility();

            viewModel.SetQuickCompareVisibility();
            viewModel.SetQuickCompareVisibility();
            viewModel.RemoveQuickCompareVisibility();

            Assert.True(viewModel.SplitterImageIsVisible && viewModel.OriginalImageIsVisible && viewModel.ImageIsVisible);
        }
    }
}
