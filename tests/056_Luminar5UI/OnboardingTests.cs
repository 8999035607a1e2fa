/*
 * Drives the first-run tour view model only through its commands, then reads back the page name,
 * the UI element name, the counter text and the animation flag. Create pairs a fresh Prism
 * EventAggregator with the given license checker and an application info whose IsChineseVersion is
 * the chinese flag. Every test calls StartOnboarding before it uses the commands or CurrentPage.
 */
using Common.Infrastructure.Interfaces;
using Common.Web.Licensing;
using Luminar5.UI.ViewModels.Onboarding;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// The first-run tour: its pages in order, the "n of m" label, and closing on the last page.
    /// </summary>
    public class OnboardingTests
    {
        private static OnboardingViewModel Create(ILicenseChecker licenseChecker, bool chinese = false) =>
            new OnboardingViewModel(new EventAggregator(), licenseChecker, Mock.Of<IApplicationInfo>(x => x.IsChineseVersion == chinese));

        [Fact]
        public void TheTourGoesThroughItsPagesAndClosesOnTheLast()
        {
            var tour = Create(LicenseChecker.Instance);
            // The counters record how often each event fires, so the test can check that Open
            // fired once at start and Closing fired only after the last page.
            int opened = 0, closed = 0;
            tour.Open += () => opened++;
            tour.Closing += () => closed++;

            tour.StartOnboarding();
            Assert.Equal((1, "Catalog", "catalog", true), (opened, tour.CurrentPage.Name, tour.CurrentPage.NameUIElement, tour.IsPlayOnboardingAnimation));
            // TextNumber ends with the page count, so the normal tour has six pages.
            Assert.EndsWith("6", tour.TextNumber);

            // Back on the first page leaves the tour on Catalog; it does not wrap around or close
            // the tour.
            tour.BackCommand.Execute();
            Assert.Equal("Catalog", tour.CurrentPage.Name);
            // Five Next steps from page 1 reach page 6, the last one, and Closing has not fired
            // yet.
            for (int i = 0; i < 5; i++)
            {
                tour.NextCommand.Execute();
            }
            Assert.Equal(("Export", "ShareButton"), (tour.CurrentPage.Name, tour.CurrentPage.NameUIElement));
            Assert.StartsWith("6 ", tour.TextNumber);
            Assert.Equal(0, closed);

            // Next on the last page closes the tour: Closing fires once and the animation flag
            // drops, but CurrentPage stays on Export.
            tour.NextCommand.Execute();
            Assert.Equal((1, false, "Export"), (closed, tour.IsPlayOnboardingAnimation, tour.CurrentPage.Name));
        }

        [Fact]
        public void TheChineseTourHasNoExtrasAndTheLiteVersionShowsNone()
        {
            var chinese = Create(LicenseChecker.Instance, chinese: true);
            chinese.StartOnboarding();
            // The Chinese tour is one page shorter: three Next steps never land on Extras, and the
            // fourth reaches Export, which the normal tour reaches after five.
            for (int i = 0; i < 3; i++)
            {
                chinese.NextCommand.Execute();
                Assert.NotEqual("Extras", chinese.CurrentPage.Name);
            }
            chinese.NextCommand.Execute();
            Assert.Equal("Export", chinese.CurrentPage.Name);

            // With IsLiteVersion true, StartOnboarding sets neither the animation flag nor the
            // first-launch flag.
            var lite = Create(Mock.Of<ILicenseChecker>(x => x.IsLiteVersion));
            lite.StartOnboarding();
            Assert.False(lite.IsPlayOnboardingAnimation || lite.IsNeedFirstLaunch);
        }
    }
}
