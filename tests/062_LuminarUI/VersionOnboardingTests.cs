/*
 * Checks the new-version tour with a mocked settings object in a temporary global container, which
 * is restored in finally. The last completed tour is 1.22 and the app reports 1.23.4. After
 * signing out and in raises UserChanged twice, a published Show opens the tour once and one Next
 * moves it to the page after the first. The completed version stays 1.22 because the tour has not
 * finished.
 */
using System;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Settings;
using Luminar.UI.Enums;
using Luminar.UI.ViewModels.VersionOnboarding;
using Moq;
using Prism.Events;
using Unity;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The tour of a new version's features, opened, moved on and closed through its events.
    /// </summary>
    public class VersionOnboardingTests
    {
        [Fact]
        public void AfterTwoUserChanges_TheTourOpensOnce_AndOneNextGoesOnePage()
        {
            var settings = new Mock<IDAMSettings>();
            // SetupProperty makes the property store writes, so any write by the tour would show
            // in the last assert.
            settings.SetupProperty(s => s.VersionOnboardingCompleted, "1.22");
            var previous = IOContainer.Instance;
            // The previous container is kept and put back in finally, even if an assert fails.
            IOContainer.Instance = new UnityContainer().RegisterInstance(settings.Object);
            try
            {
                var events = new EventAggregator();
                var licence = new Mock<ILicenseChecker>();
                var tour = new VersionOnboardingViewModel(events, licence.Object, Mock.Of<IApplicationInfo>(a => a.AppVersion == new Version(1, 23, 4)),
                    Mock.Of<IVersionOnboardingExecutor>(), Mock.Of<IExtensionsManager>(), Mock.Of<IInstrumentCollapser>());
                var opened = 0;
                tour.Open += () => opened++;

                // Signing out and in again.
                licence.Raise(l => l.UserChanged += null, (string)null);
                // The test expects these two changes plus Show to open the tour exactly once.
                licence.Raise(l => l.UserChanged += null, "user");
                events.GetEvent<ShowVersionOnboarding>().Publish();
                // One Next moves exactly one page.
                events.GetEvent<GoNextVersionOnboarding>().Publish();

                Assert.Equal(1, opened);
                Assert.True(tour.IsInProgress);
                Assert.Equal(VersionOnboardingEnum.PostCropVignette, tour.CurrentPage.Name);
                Assert.Equal("1.22", settings.Object.VersionOnboardingCompleted);
            }
            finally
            {
                IOContainer.Instance = previous;
            }
        }
    }
}
