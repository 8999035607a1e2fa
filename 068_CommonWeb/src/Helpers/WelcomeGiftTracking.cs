using System.Collections.Generic;

namespace Common.Web.Helpers
{
    /// <summary>
    /// Keeps the steps of the welcome gift offer that the user has done. Current stays null while
    /// no offer runs.
    /// </summary>
    public class WelcomeGiftTracking
    {
        public static WelcomeGiftTracking Current { get; set; }

        private readonly HashSet<string> _completedTutorials = new();

        public IReadOnlyCollection<string> CompletedTutorials => _completedTutorials;

        public void TutorialCompleted(string tutorialId)
        {
            _completedTutorials.Add(tutorialId);
        }
    }
}
