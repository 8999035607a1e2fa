/*
 * Base for a plain push button whose click runs an abstract handler through a lazily built
 * command, guarded by an overridable can-execute check that allows every click by default.
 * Visibility requests from the filter panel land in IsShowed. A subclass whose enabling rule
 * changes calls RaiseButtonCanExecuteChanged so that bound controls ask ButtonCommandCanExecute
 * again.
 */
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels.Buttons
{
    /// <exclude />
    public abstract class ButtonViewModel : BaseFilterItem
    {
        /// <exclude />
        protected abstract void ButtonCommandExecute();

        /// <exclude />
        public string ButtonText { get; set; }

        private bool _isEnabled = true;
        private bool _isShowed = true;

        private DelegateCommand _buttonCommand;

        /// <exclude />
        public string AutomationId { get; }

        /// <exclude />
        protected ButtonViewModel(string buttonText, string automationId=null)
        {
            ButtonText = buttonText;
            // AutomationId defaults to null when not passed and cannot change after construction,
            // while ButtonText stays settable.
            AutomationId = automationId;
        }

        /// <exclude />
        public override void SetIsVisible(bool isVisible)
        {
            IsShowed = isVisible;
        }

        /// <exclude />
        public DelegateCommand ButtonCommand
        {
            // The can-execute delegate is fixed when the command is built, and Prism's
            // DelegateCommand does not re-query it by itself, so RaiseButtonCanExecuteChanged is
            // needed whenever its answer changes.
            get { return _buttonCommand ?? (_buttonCommand = new DelegateCommand(ButtonCommandExecute, ButtonCommandCanExecute)); }
        }

        /// <exclude />
        public override bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value twice
                // notifies once.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        /// <exclude />
        public bool IsShowed
        {
            get => _isShowed;
            set => SetProperty(ref _isShowed, value);
        }

        /// <exclude />
        protected virtual bool ButtonCommandCanExecute()
        {
            return true;
        }

        /// <exclude />
        public void RaiseButtonCanExecuteChanged()
        {
            ButtonCommand.RaiseCanExecuteChanged();
        }
    }
}
