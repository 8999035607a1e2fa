/*
 * Button that runs a supplied action and takes its enabled state from an optional predicate.
 */
using System;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar.Instruments.ViewModels
{
    public class InstrumentExecuteButtonViewModel : ButtonViewModel
    {
        private readonly Action _buttonAction;
        private readonly Func<bool> _buttonActionCanExecute;

        /// <summary>
        /// Shortcut for callers that give an automation id but no predicate; it forwards null for
        /// the predicate.
        /// </summary>
        public InstrumentExecuteButtonViewModel(string buttonText, Action buttonAction, string automationId)
            : this(buttonText, buttonAction, null, automationId)
        {
        }

        public InstrumentExecuteButtonViewModel(string buttonText, Action buttonAction,
            Func<bool> buttonActionCanExecute = null, string automationId = null) :
            base(buttonText, automationId)
        {
            _buttonAction = buttonAction;
            _buttonActionCanExecute = buttonActionCanExecute;
        }

        protected override void ButtonCommandExecute()
        {
            _buttonAction.Invoke();
        }

        protected override bool ButtonCommandCanExecute()
        {
            // A null predicate yields true, so the button stays enabled; otherwise the predicate's
            // result is used on every can-execute query.
            return _buttonActionCanExecute?.Invoke() ?? true;
        }
    }
}
