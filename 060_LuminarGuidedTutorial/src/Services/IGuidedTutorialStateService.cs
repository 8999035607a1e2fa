/*
 * Declares how to read and store a tutorial's state, keyed by its string identifier.
 */
using Luminar.DAM.Core.Enums;

namespace Luminar.GuidedTutorial.Services
{
    public interface IGuidedTutorialStateService
    {
        TutorialStateEnum GetState(string tutorialId);

        void SetState(string tutorialId, TutorialStateEnum state);
    }
}
