/*
 * Shows a translated progress message while an adjustment is processing and hides it again when
 * processing ends, driven entirely by the reporter's two events.
 */
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;
using Common.MVVM;

namespace Luminar.UI.ViewModels.BottomPanel
{
    public class AdjustmentsProgressViewModel : ObservableItem
    {
        #region Fields

        private string _message;
        private bool _isVisible;
        #endregion

        #region Properties

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The reporter is not stored, so these two handlers are the view model's only link to
        /// processing state.
        /// </summary>
        public AdjustmentsProgressViewModel(IAdjustmentStatesReporter adjustmentStatesReporter)
        {
            adjustmentStatesReporter.ProcessingStarted += OnProcessingStarted;
            adjustmentStatesReporter.ProcessingFinished += OnProcessingFinished;
        }
        #endregion
        #region Methods

        private void OnProcessingFinished()
        {
            IsVisible = false;
        }

        private void OnProcessingStarted(string message)
        {
            // Message is set before IsVisible so the panel never appears showing the previous
            // message.
            Message = message.Translate();
            IsVisible = true;
        }
        #endregion
    }
}
