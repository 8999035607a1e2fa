/*
 * Declares the single check that decides whether onboarding should be shown.
 */
namespace Luminar.DAM.Core.Interfaces.Managers
{
    public interface IOnboardingManager
    {
        bool CheckOnboardingNeeded();
    }
}
