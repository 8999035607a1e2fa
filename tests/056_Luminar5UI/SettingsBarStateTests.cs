using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Luminar5.UI.Models.Modes;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// The image settings bar's quick compare: on for the editor's screens, off for layers, export
    /// and reset all, and left as it is during the onboarding.
    /// </summary>
    public class SettingsBarStateTests
    {
        [Theory]
        [InlineData(NavigationToViewEnum.Editor, false, true)]
        [InlineData(NavigationToViewEnum.Layers, false, false)]
        [InlineData(NavigationToViewEnum.Export, false, false)]
        [InlineData(NavigationToViewEnum.ResetAll, false, false)]
        [InlineData(NavigationToViewEnum.Editor, true, false)]
        public void QuickCompareFollowsTheScreenButNotDuringTheOnboarding(NavigationToViewEnum view, bool onboarding, bool expected)
        {
            var state = new SettingsButtonsState { IsOnboardingMode = onboarding };

            new SettingsBarStateManager().SetState(view, state, isPhotoshopPlugin: true);

            Assert.Equal(expected, state.IsEnabledQuickCompare);
        }
    }
}
