/*
 * Holds two independent buttons, each with a caption, automation id and action fixed in the
 * constructor. Each command is built lazily on first access and then reused, and it runs only its
 * own action. No can-execute predicate is given, so both commands stay enabled.
 */
using System;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Instruments.ViewModels
{
    public class InstrumentTwoButtonsViewModel : BaseFilterItem
    {
        private readonly Action _firstButtonAction;
        private readonly Action _secondButtonAction;
        private DelegateCommand _firstButtonCommand;
        private DelegateCommand _secondButtonCommand;

        public string FirstButtonAutomationId { get; }
        public string SecondButtonAutomationId { get; }
        public string FirstButtonText { get; }
        public string SecondButtonText { get; }

        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance.
        /// </summary>
        public DelegateCommand FirstButtonCommand
        {
            get { return _firstButtonCommand ?? (_firstButtonCommand = new DelegateCommand(FirstButtonCommandExecute)); }
        }

        public DelegateCommand SecondButtonCommand
        {
            get
            {
                return _secondButtonCommand ?? (_secondButtonCommand = new DelegateCommand(SecondButtonCommandExecute));
            }
        }

        public InstrumentTwoButtonsViewModel(string firstButtonText, Action firstButtonAction,
            string firstButtonAutomationId, string secondButtonText, Action secondButtonAction,
            string secondButtonAutomationId)
        {
            FirstButtonText = firstButtonText;
            FirstButtonAutomationId = firstButtonAutomationId;
            _firstButtonAction = firstButtonAction;
            SecondButtonText = secondButtonText;
            SecondButtonAutomationId = secondButtonAutomationId;
            _secondButtonAction = secondButtonAction;
        }

        private void FirstButtonCommandExecute()
        {
            // A null action makes the click a no-op; the same holds for the second button.
            _firstButtonAction?.Invoke();
        }

        private void SecondButtonCommandExecute()
        {
            _secondButtonAction?.Invoke();
        }
    }
}
