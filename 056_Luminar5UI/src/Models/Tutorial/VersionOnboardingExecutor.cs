using Common.Infrastructure.Enums;
using Luminar.Core.Interfaces.Tutorial;

namespace Luminar5.UI.Models.Tutorial
{
    /// <summary>
    /// Opens the tools that the new version's onboarding shows, as the tutorial's hints open
    /// them (no analytics event of its own).
    /// </summary>
    public class VersionOnboardingExecutor : IVersionOnboardingExecutor
    {
        private readonly IHintExecutor _hintExecutor;

        public VersionOnboardingExecutor(IHintExecutor hintExecutor)
        {
            _hintExecutor = hintExecutor;
        }

        public void NavigateToFilter(FilterType filterType)
        {
            _hintExecutor.NavigateToFilter(filterType, null);
        }
    }
}
