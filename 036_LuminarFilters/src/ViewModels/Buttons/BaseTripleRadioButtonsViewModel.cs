/*
 * Base for a row of two or three labelled buttons (HasThirdButton tells which), each bound to a
 * lazily created command that calls an abstract handler supplied by the subclass. Each button's
 * checked state is a nullable flag the view binds to. The two public helpers set these flags from
 * code rather than from a click.
 */
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels.Buttons
{
    /// <exclude />
    public abstract class BaseTripleRadioButtonsViewModel : BaseFilterItem
    {
        private bool? _firstButtonChecked;
        private bool? _secondButtonChecked;
        private bool? _thirdButtonChecked;

        /// <exclude />
        public abstract string FirstButtonText { get; }

        /// <exclude />
        public abstract string SecondButtonText { get; }

        /// <exclude />
        public abstract string ThirdButtonText { get; }

        /// <exclude />
        public abstract bool HasThirdButton { get; }

        /// <exclude />
        protected abstract void FirstButtonCommandExecute();

        /// <exclude />
        protected abstract void SecondButtonCommandExecute();

        /// <exclude />
        protected abstract void ThirdButtonCommandExecute();

        /// <summary>
        /// Created on first read and then reused, so every binding gets the same command instance;
        /// the other two commands follow the same pattern.
        /// </summary>
        private DelegateCommand _firstButtonCommand;

        /// <exclude />
        public DelegateCommand FirstButtonCommand
        {
            get { return _firstButtonCommand ?? (_firstButtonCommand = new DelegateCommand(FirstButtonCommandExecute)); }
        }

        private DelegateCommand _secondButtonCommand;

        /// <exclude />
        public DelegateCommand SecondButtonCommand
        {
            get { return _secondButtonCommand ?? (_secondButtonCommand = new DelegateCommand(SecondButtonCommandExecute)); }
        }

        private DelegateCommand _thirdButtonCommand;

        /// <exclude />
        public DelegateCommand ThirdButtonCommand
        {
            get { return _thirdButtonCommand ?? (_thirdButtonCommand = new DelegateCommand(ThirdButtonCommandExecute)); }
        }

        /// <exclude />
        public bool? FirstButtonChecked
        {
            get => _firstButtonChecked;
            set => SetProperty(ref _firstButtonChecked, value);
        }

        /// <exclude />
        public bool? SecondButtonChecked
        {
            get => _secondButtonChecked;
            set => SetProperty(ref _secondButtonChecked, value);
        }

        /// <exclude />
        public bool? ThirdButtonChecked
        {
            get => _thirdButtonChecked;
            set => SetProperty(ref _thirdButtonChecked, value);
        }

        /// <exclude />
        public void UpdateButtonsState()
        {
            // Only the first flag is set; the second and third keep whatever values they had.
            FirstButtonChecked = true;
        }

        /// <exclude />
        public void SetButtonsState(bool isFirstChecked)
        {
            // Makes the first two buttons exclusive: true checks the first and unchecks the
            // second, and false does the reverse. ThirdButtonChecked is not touched by this call.
            FirstButtonChecked = isFirstChecked;
            SecondButtonChecked = !isFirstChecked;
        }
    }
}
