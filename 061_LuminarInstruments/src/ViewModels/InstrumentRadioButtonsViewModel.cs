/*
 * Backs a group of two or three radio buttons, each with a label, a checked state and a command.
 * Commands are created on first access and run the matching action only when that button's checked
 * state is true at execution time. Selection itself is left to the bound view and SetButtonsState.
 * The two-button constructor checks the first button. The three-button constructor chains to it,
 * then adds the third label and action, an unchecked third state, and HasThirdButton.
 */
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;
using System;

namespace Luminar.Instruments.ViewModels {
	public class InstrumentRadioButtonsViewModel : BaseFilterItem {
		public string FirstButtonText {
			get;
		}

		public string SecondButtonText {
			get;
		} 

		public string ThirdButtonText {
			get;
		} 

		/// <summary>
		/// Each getter creates its DelegateCommand once and caches it in the matching field.
		/// </summary>
		public DelegateCommand FirstButtonCommand { get { return _firstButtonCommand ?? (_firstButtonCommand = new DelegateCommand(FirstButtonCommandExecute)); } }
		public DelegateCommand SecondButtonCommand { get { return _secondButtonComand ?? (_secondButtonComand = new DelegateCommand(SecondButtonCommandExecute)); } }
		public DelegateCommand ThirdButtonCommand { get { return _thirdButtonComand ?? (_thirdButtonComand = new DelegateCommand(ThirdButtonCommandExecute)); } }

		public bool? FirstButtonChecked {
			get => _firstButtonChecked; 
			set => SetProperty(ref _firstButtonChecked, value);
		}

		public bool? SecondButtonChecked {
			get => _secondButtonChecked; 
			set => SetProperty(ref _secondButtonChecked, value);
		}

		public bool? ThirdButtonChecked {
			get => _thirdButtonChecked; 
			set => SetProperty(ref _thirdButtonChecked, value);
		}

		public bool HasThirdButton => _hasThirdButton;

		/// <summary>
		/// Sets only FirstButtonChecked to true; the second and third states keep their values.
		/// </summary>
		public void UpdateButtonsState() {
			FirstButtonChecked = true;
		}

		/// <summary>
		/// Makes the first two buttons mutually exclusive; the third state is left as it is.
		/// </summary>
		public void SetButtonsState(bool isFirstChecked) {
			FirstButtonChecked= isFirstChecked;
			SecondButtonChecked = !isFirstChecked;
		}

		public InstrumentRadioButtonsViewModel(string firstButtonText, string secondButtonText,
			Action firstButtonAction, Action secondButtonAction) {

			FirstButtonText = firstButtonText;
			SecondButtonText = secondButtonText;
			_firstButtonAction = firstButtonAction;
			_secondButtonAction = secondButtonAction;
			_firstButtonChecked = true;
			_secondButtonChecked = false;
		}

		public InstrumentRadioButtonsViewModel(string firstButtonText, string secondButtonText, string thirdButtonText,
			Action firstButtonAction, Action secondButtonAction, Action thirdButtonAction) : this(firstButtonText,
			secondButtonText,firstButtonAction,secondButtonAction) {

			ThirdButtonText = thirdButtonText;
			_thirdButtonAction = thirdButtonAction;
			_thirdButtonChecked = false;
			_hasThirdButton = true;
		}

		/// <summary>
		/// A null or false state does nothing, and a null action is skipped.
		/// </summary>
		protected void FirstButtonCommandExecute() {
			if (FirstButtonChecked.HasValue) {
				if (FirstButtonChecked.Value) {
					_firstButtonAction?.Invoke();
				}
			}
		}

		protected void SecondButtonCommandExecute() {
			if (SecondButtonChecked.HasValue) {
				if (SecondButtonChecked.Value) {
					_secondButtonAction?.Invoke();
				}
			}
		}

		protected void ThirdButtonCommandExecute() {
			if (ThirdButtonChecked.HasValue) {
				if (ThirdButtonChecked.Value) {
					_thirdButtonAction?.Invoke();
				}
			}
		}

		private bool? _firstButtonChecked;
		private bool? _secondButtonChecked;
		/// <summary>
		/// Stays null with the two-button constructor, so ThirdButtonCommand then does nothing.
		/// </summary>
		private bool? _thirdButtonChecked;
		private Action _firstButtonAction;
		private Action _secondButtonAction;
		private Action _thirdButtonAction;

		private DelegateCommand _firstButtonCommand;
		private DelegateCommand _secondButtonComand;

		private DelegateCommand _thirdButtonComand;
		private bool _hasThirdButton;
	}
}
