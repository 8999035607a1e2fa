/*
 * Drives a dust-removal button through three translated captions: "Remove Dust Spots" when idle,
 * "Removing..." while working, and "Dust Spots Removed" once done. IsRemoving and
 * IsCommandExecutedOnce track the same states. Execution runs the supplied action and then enters
 * progress. The owner ends progress by calling OnEraseFinished or resets the button with Clean.
 * Init puts a newly shown button into one of the three states.
 */
using System;
using Luminar.Filters.ViewModels.Buttons;
using Common.Localizer.Helpers;

namespace Luminar.Instruments.ViewModels
{
    public class RemoveDustButtonViewModel : ButtonViewModel
    {
        private readonly string _removeDustspots = "Remove Dust Spots".Translate();
        private readonly string _dustspotsRemoved = "Dust Spots Removed".Translate();
        private readonly Action _buttonAction;
        private bool _isRemoving;

        /// <summary>
        /// Plain auto-property with no notification of its own, so UpdateProperties raises it after
        /// each change.
        /// </summary>
        public bool IsCommandExecutedOnce { get; set; }

        public bool IsRemoving
        {
            get { return _isRemoving; }
            set { SetProperty(ref _isRemoving, value); }
        }

        public RemoveDustButtonViewModel(string buttonText, Action buttonAction,  string automationId = null)
            : base(buttonText, automationId)
        {
            _buttonAction = buttonAction;
        }

        protected override void ButtonCommandExecute()
        {
            _buttonAction.Invoke();
            StartProgress();
        }

        /// <summary>
        /// Progress wins: with both flags true the button shows the working state, not the finished
        /// one.
        /// </summary>
        public void Init(bool isDustExecuted, bool isInProgress)
        {
            if (isInProgress)
            {
                StartProgress();
            }
            else if (isDustExecuted)
            {
                OnEraseFinished();
            }
            else
            {
                Clean();
            }
        }

        public void Clean()
        {
            ButtonText = _removeDustspots;
            IsCommandExecutedOnce = false;
            UpdateProperties();
        }

        private void StartProgress()
        {
            IsRemoving = true;
            ButtonText = "Removing...".Translate();
            RaisePropertyChanged("ButtonText");
        }

        public void OnEraseFinished()
        {
            ButtonText = _dustspotsRemoved;
            IsCommandExecutedOnce = true;
            UpdateProperties();
            // IsRemoving is cleared only after the finished caption and flag have been published.
            IsRemoving = false;
        }

        private void UpdateProperties()
        {
            RaisePropertyChanged("ButtonText");
            RaisePropertyChanged("IsCommandExecutedOnce");
        }
    }
}
