using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.GuidedTutorial.Services
{
    /// <summary>
    /// Persists guided tutorial progress in <see cref="IDAMStateSettings"/> (Original mode).
    /// </summary>
    public class GuidedTutorialStateService : IGuidedTutorialStateService
    {
        #region Private Members

        private readonly IDAMStateSettings _stateSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="GuidedTutorialStateService"/> class.
        /// </summary>
        /// <param name="stateSettings">DAM state settings source.</param>
        public GuidedTutorialStateService(IDAMStateSettings stateSettings)
        {
            _stateSettings = stateSettings;
        }
        #endregion

        #region Public Methods

        /// <inheritdoc />
        public TutorialStateEnum GetState(string tutorialId)
        {
            // A null or empty id has no stored entry, so it always reads as NotStarted.
            if (string.IsNullOrEmpty(tutorialId))
            {
                return TutorialStateEnum.NotStarted;
            }

            return _stateSettings.GuidedTutorialStates.Original.TryGetValue(tutorialId, out var state)
                ? state
                : TutorialStateEnum.NotStarted;
        }

        /// <inheritdoc />
        public void SetState(string tutorialId, TutorialStateEnum state)
        {
            // Null or empty ids are ignored rather than stored under an unusable key.
            if (string.IsNullOrEmpty(tutorialId))
            {
                return;
            }

            _stateSettings.GuidedTutorialStates.Original[tutorialId] = state;
            // Every state change is written out at once, so progress survives an unexpected close.
            _stateSettings.Save();
        }

        #endregion
    }
}
