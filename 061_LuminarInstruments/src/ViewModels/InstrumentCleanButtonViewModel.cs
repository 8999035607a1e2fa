/*
 * Plain button whose command runs the supplied action on each execution, with no can-execute check
 * or progress state of its own.
 */
using System;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar.Instruments.ViewModels
{
    public class InstrumentCleanButtonViewModel : ButtonViewModel
    {
        private Action _buttonAction;

        public InstrumentCleanButtonViewModel(string buttonText, Action buttonAction, string automationId = null)
            : base(buttonText, automationId)
        {
            _buttonAction = buttonAction;
        }

        protected override void ButtonCommandExecute()
        {
            _buttonAction.Invoke();
        }
    }
}
