using Sydalin.DAM.Core.Enums;

namespace Sydalin.GuidedTutorial.Services
{
    /// <summary>
    /// Progress of each guided walkthrough, keyed by its identifier string.
    /// </summary>
    public interface IGuidedTutorialStateService
    {
        TutorialStateEnum GetState(string tutorialId);

        void SetState(string tutorialId, TutorialStateEnum state);
    }
}
