/*
 * Check button that, when its check command executes, runs one of two actions depending on
 * IsChecked.
 */
using System;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar.Instruments.ViewModels
{
    public class InstrumentToggleButtonViewModel : CheckButtonViewModel
    {
        private Action _checkAction;
        private Action _uncheckAction;

        public InstrumentToggleButtonViewModel(string buttonText, Action checkAction,
            Action uncheckAction) : base(buttonText)
        {
            _checkAction = checkAction;
            _uncheckAction = uncheckAction;
        }

        protected override void CheckCommandExecute()
        {
            // A null IsChecked runs neither action. False runs the check action; true runs the
            // uncheck action, which may be null and is then skipped.
            if (IsChecked != null)
            {
                if (!IsChecked.Value)
                {
                    _checkAction.Invoke();
                }
                else
                {
                    _uncheckAction?.Invoke();
                }
            }
        }
    }
}
