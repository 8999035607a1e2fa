/*
 * Base for a toggle-style button whose click runs an abstract handler. The checked state is a
 * three-valued flag that the subclass sets, and both it and IsEnabled notify only when their value
 * actually changes.
 */
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels.Buttons
{
    /// <exclude />
    public abstract class CheckButtonViewModel : BaseFilterItem
    {
        private DelegateCommand _startPaintingCommand;

        /// <exclude />
        protected abstract void CheckCommandExecute();
        
        private bool? _isChecked;
        private bool _isEnabled = true;

        /// <exclude />
        protected CheckButtonViewModel(string buttonText)
        {
            ButtonText = buttonText;
        }

        /// <exclude />
        public string ButtonText { get; }

        /// <exclude />
        public DelegateCommand CheckCommand
        {
            // Built lazily on first read with no can-execute delegate, so the command itself never
            // refuses a click.
            get { return _startPaintingCommand ?? (_startPaintingCommand = new DelegateCommand(CheckCommandExecute)); }
        }

        /// <exclude />
        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                // null, false and true are three distinct states here, and a move between any two
                // of them raises IsChecked.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    RaisePropertyChanged(nameof(IsChecked));
                }
            }
        }

        /// <exclude />
        public override bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }
    }
}
