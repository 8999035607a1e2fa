namespace Common.Infrastructure.Interfaces.ViewModels
{
    /// <summary>
    /// The AI assistant's chat, whose onboarding popup the main content shows and hides.
    /// </summary>
    public interface IAiAssistantViewModel
    {
        void ShowOnboardingPopupIfNeed();

        void HideOnboardingPopupIfNeed();
    }
}
