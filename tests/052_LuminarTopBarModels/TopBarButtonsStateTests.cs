/*
 * Checks how the top bar's state manager sets the button flags for each view, reading from the
 * node navigator only whether the current node is the trash.
 */
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.TopBar.Models;
using Moq;
using Xunit;

namespace Tests.LuminarTopBarModels
{
    public class TopBarButtonsStateTests
    {
        /// <summary>
        /// Builds a manager over a navigator whose IsCurrentNodeTrash is fixed to the given value.
        /// </summary>
        private static TopBarButtonsStateManager Create(bool isTrash) =>
            new TopBarButtonsStateManager(Mock.Of<INodeNavigator>(x => x.IsCurrentNodeTrash == isTrash));

        [Fact]
        public void MaxEdit_LocksTheCatalogue_AndCropFollowsTheTrash()
        {
            // The same state object passes through all three calls, so each call must overwrite
            // the flags the previous one left. IsEnabledShare starts true to show that max edit
            // turns it off.
            var state = new TopBarButtonsState { IsEnabledShare = true };
            Create(false).SetState(NavigationToViewEnum.MaxEditView, state, false);
            Assert.True(state.IsEnabledCrop && state.IsCropButtonVisible && state.IsAllButtonEnabled);
            Assert.False(state.IsCatalogNavigationEnabled || state.IsLibraryPanelChangeEnabled || state.IsEnabledShare);

            // Same view, but the current node is now the trash, and crop is both disabled and
            // hidden.
            Create(true).SetState(NavigationToViewEnum.MaxEditView, state, false);
            Assert.False(state.IsEnabledCrop || state.IsCropButtonVisible);

            // Here the last argument is true; the gallery view brings back catalogue navigation
            // and sharing and hides the crop button.
            Create(false).SetState(NavigationToViewEnum.GalleryView, state, true);
            Assert.True(state.IsCatalogNavigationEnabled && state.IsEnabledShare);
            Assert.False(state.IsCropButtonVisible);
        }

        [Fact]
        public void Onboarding_LeavesTheStateAsItWas()
        {
            // In onboarding mode SetState changes nothing: Share stays false, and crop and
            // catalogue navigation stay off even for the crop view.
            var state = new TopBarButtonsState { IsOnboardingMode = true, IsEnabledShare = false };
            Create(false).SetState(NavigationToViewEnum.CropView, state, false);
            Assert.False(state.IsEnabledShare || state.IsEnabledCrop || state.IsCatalogNavigationEnabled);
        }
    }
}
