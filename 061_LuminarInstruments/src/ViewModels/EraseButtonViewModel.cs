/*
 * Drives an erase button that sets IsRemoving and swaps its caption to a translated "Erasing..."
 * while work runs, then restores the caption it was built with. Execution enters progress first
 * and then runs the supplied action. The owner of the work must call OnEraseFinished to end the
 * progress state, and Init lets a newly built button show an erase already under way.
 */
using System;
using Luminar.Filters.ViewModels.Buttons;
using Common.Localizer.Helpers;

namespace Luminar.Instruments.ViewModels
{
    public class EraseButtonViewModel : ButtonViewModel
    {
        private readonly Action _buttonAction;
        private readonly Func<bool> _buttonActionCanExecute;
        private bool _isRemoving;
        
        public bool IsRemoving
        {
            get { return _isRemoving; }
            set { SetProperty(ref _isRemoving, value); }
        }

        /// <summary>
        /// Caption from the constructor, kept so OnEraseFinished can put it back after
        /// StartProgress replaces it.
        /// </summary>
        private readonly string _buttonText;

        public EraseButtonViewModel(string buttonText, Action buttonAction, Func<bool> buttonActionCanExecute = null, string automationId = null)
            : base(buttonText, automationId)
        {
            _buttonText = buttonText;
            ButtonText = _buttonText;
            _buttonAction = buttonAction;
            _buttonActionCanExecute = buttonActionCanExecute;
        }

        protected override void ButtonCommandExecute()
        {
            StartProgress();
            _buttonAction.Invoke();
        }

        protected override bool ButtonCommandCanExecute()
        {
            return _buttonActionCanExecute?.Invoke() ?? true;
        }

        public void Init(bool isInProgress)
        {
            if (isInProgress)
            {
                StartProgress();
            }
        }

        private void StartProgress()
        {
            IsRemoving = true;
            ButtonText = "Erasing...".Translate();
            // ButtonText is raised explicitly here and in OnEraseFinished so bindings pick up the
            // changed caption.
            RaisePropertyChanged("ButtonText");
        }

        public void OnEraseFinished()
        {
            IsRemoving = false;
            ButtonText = _buttonText;
            RaisePropertyChanged("ButtonText");
        }
    }
}
