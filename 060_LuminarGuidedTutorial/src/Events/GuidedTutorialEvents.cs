using Luminar.GuidedTutorial.ViewModels;
using Prism.Events;

namespace Luminar.GuidedTutorial.Events
{
    /// <summary>
    /// Internal events for guided tutorial flow (chapters, steps, feedback).
    /// </summary>
    public static class GuidedTutorialEvents
    {
        /// <summary>
        /// Published when the active popup (chapter card or feedback) changes.
        /// Null hides the popup.
        /// </summary>
        public class PopupChanged : PubSubEvent<GuidedTutorialPopupViewModel>
        {
        }

        /// <summary>
        /// Published when the active interactive step changes.
        /// Null hides the step card.
        /// </summary>
        public class StepChanged : PubSubEvent<GuidedTutorialStepViewModel>
        {
        }
    }
}
