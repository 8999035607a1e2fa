/*
 * Drives a powerline-removal button with the same three-state cycle as the dust button. Its
 * translated captions are "Remove Powerlines" when idle, "Removing..." while working and
 * "Powerlines Removed" when done. Execution invokes the action before showing progress.
 * OnEraseFinished marks completion and sets IsCommandExecutedOnce, while Clean returns to the idle
 * caption and clears the flag. Init restores the matching state for a newly shown button.
 */
using System;
using Common.Localizer.Helpers;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar.Instruments.ViewModels
{
    public class RemoveWiresButtonViewModel : ButtonViewModel
    {
        private readonly string _removePowerlines = "Remove Powerlines".Translate();
        private readonly string _powerlinesRemoved = "Powerlines Removed".Translate();
        private readonly Action _buttonAction;
        private bool _isRemoving;

        /// <summary>
        /// Has no notification of its own; UpdateProperties raises it together with ButtonText.
        /// </summary>
        public bool IsCommandExecutedOnce { get; set; }

        public bool IsRemoving
        {
            get { return _isRemoving; }
            set { SetProperty(ref _isRemoving, value); }
        }

        public RemoveWiresButtonViewModel(string buttonText, Action buttonAction, string automationId = null)
            : base(buttonText, automationId)
        {
            _buttonAction = buttonAction;
        }

        protected override void ButtonCommandExecute()
        {
            _buttonAction.Invoke();
            StartProgress();
        }

        private void StartProgress()
        {
            IsRemoving = true;
            ButtonText = "Removing...".Translate();
            RaisePropertyChanged("ButtonText");
        }

        public void OnEraseFinished()
        {
            ButtonText = _powerlinesRemoved;
            IsCommandExecutedOnce = true;
            UpdateProperties();
            IsRemoving = false;
        }

        /// <summary>
        /// An erase in progress takes precedence over a finished one; when neither flag is set the
        /// button is reset through Clean.
        /// </summary>
        public void Init(bool isWiresExecuted, bool isInProgress)
        {
            if (isInProgress)
            {
                StartProgress();
            }
            else if (isWiresExecuted)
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
            // Clean leaves IsRemoving untouched and only resets the caption and the executed flag.
            ButtonText = _removePowerlines;
            IsCommandExecutedOnce = false;
            UpdateProperties();
        }

        private void UpdateProperties()
        {
            RaisePropertyChanged("ButtonText");
            RaisePropertyChanged("IsCommandExecutedOnce");
        }
    }
}
