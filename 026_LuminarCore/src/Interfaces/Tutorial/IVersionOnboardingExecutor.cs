using Common.Infrastructure.Enums;

namespace Luminar.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Opens the tools that the new version's onboarding shows.
    /// </summary>
    public interface IVersionOnboardingExecutor
    {
        void NavigateToFilter(FilterType filterType);
    }
}
