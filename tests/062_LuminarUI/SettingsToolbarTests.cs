/*
 * Checks that the settings toolbar's enable model follows module navigation published on the
 * aggregator, and that onboarding locks compare and zoom. The navigation mock reports Layers as
 * the current module, where quick compare is off. A published Editor navigation updates the shown
 * module, raises the split compare notification once and enables compare and zoom. After
 * SetEnabledForOnboarding(true), the same navigation leaves quick compare and zoom disabled.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Plugin;
using Luminar.UI.Models;
using Luminar5.UI.Models.Modes;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The settings toolbar under the image: its compare buttons follow the module shown (through the
    /// program's state manager), and the onboarding locks compare and zoom until the next module.
    /// </summary>
    public class SettingsToolbarTests
    {
        [Fact]
        public void CompareFollowsTheModule_AndTheOnboardingLocksCompareAndZoom()
        {
            var events = new EventAggregator();
            var navigation = Mock.Of<INavigationManager>(x => x.GetCurrentModule() == NavigationToViewEnum.Layers);
            // A real SettingsBarStateManager holds the per-module state the model reads.
            var model = new SettingsToolbarEnableModel(events, new SettingsBarStateManager(), navigation, Mock.Of<IPluginHelper>(), null, null);
            NavigationToViewEnum? shown = null;
            // Counts the SplitCompareCanExecuteAction raises, so the test can check that one
            // navigation raises it exactly once.
            var raised = 0;
            model.ViewModuleChanged += x => shown = x;
            model.SplitCompareCanExecuteAction += () => raised++;

            Assert.False(model.GetIsImageQuickCompareCanExecute());

            events.GetEvent<NavigationToModuleEvent>().Publish(NavigationToViewEnum.Editor);
            Assert.Equal(NavigationToViewEnum.Editor, shown);
            Assert.Equal(1, raised);
            Assert.True(model.GetIsImageQuickCompareCanExecute());
            Assert.True(model.GetIsSplitCompareCanExecute());
            Assert.True(model.GetIsZoomCanExecute());

            model.SetEnabledForOnboarding(true);
            // Editor is published again so the state is worked out anew with onboarding on before
            // the checks.
            events.GetEvent<NavigationToModuleEvent>().Publish(NavigationToViewEnum.Editor);
            Assert.False(model.GetIsImageQuickCompareCanExecute());
            Assert.False(model.GetIsZoomCanExecute());
        }
    }
}
