/*
 * Checks how PreferencesViewModel's switches read from and write back to IDAMSettings, and that
 * changing smart search publishes SmartSearchOptionChangedEvent.
 */
using Common.Infrastructure.Events;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.PreferencesDialog.DataModels;
using Luminar.DAM.PreferencesDialog.ViewModels;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.SydalinDAMPreferencesDialog
{
    public class PreferencesViewModelTests
    {
        [Fact]
        public void SmartSearchSwitch_ShowsTheStoredChoice_StoresANewOne_AndTellsTheSearch()
        {
            var settings = new Mock<IDAMSettings>();
            // SetupProperty gives a stored property, so the view model's write can be read back
            // from settings.Object.
            settings.SetupProperty(x => x.SmartSearchEnabled, true);
            var events = new EventAggregator();
            bool? published = null;
            // Passing true keeps the lambda strongly referenced, so it cannot be collected before
            // the publish.
            events.GetEvent<SmartSearchOptionChangedEvent>().Subscribe(x => published = x, true);
            var viewModel = new PreferencesViewModel(null, settings.Object, events, null, null, null, null, null);

            viewModel.InitAsync();
            Assert.Equal(SwitcherEnum.On, viewModel.SelectedSmartSearch.Key);
            // Loading the stored value publishes nothing, because only a change publishes.
            Assert.Null(published);

            // Switchers[1] is the Off switch, so both the stored setting and the published value
            // become false.
            viewModel.SelectedSmartSearch = viewModel.Switchers[1];

            Assert.False(settings.Object.SmartSearchEnabled);
            Assert.False(published);
        }

        [Fact]
        public void SystemNotificationSwitch_IsOnWhileTheReminderIsToCome_AndOffStopsIt()
        {
            var settings = new Mock<IDAMSettings>();
            settings.SetupProperty(x => x.ShowSystemNotification, false);
            var viewModel = new PreferencesViewModel(null, settings.Object, new EventAggregator(), null, null, null, null, null);

            viewModel.InitAsync();
            // This switch is the inverse of its setting: ShowSystemNotification false shows On.
            Assert.Equal(SwitcherEnum.On, viewModel.SelectedSystemNotification.Key);

            viewModel.SelectedSystemNotification = viewModel.Switchers[1];

            // Choosing Off therefore stores true.
            Assert.True(settings.Object.ShowSystemNotification);
        }
    }
}
