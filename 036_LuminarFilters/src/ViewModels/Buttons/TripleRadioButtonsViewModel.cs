/*
 * Radio group of two or three buttons, each tied to an action that runs only when its button's
 * nullable checked state is true after the click.
 */
using System;

namespace Luminar.Filters.ViewModels.Buttons
{
	public class TripleRadioButtonsViewModel : BaseTripleRadioButtonsViewModel
	{
		private readonly Action _firstButtonAction;
		private readonly Action _secondButtonAction;
		private readonly Action _thirdButtonAction;

		public override String FirstButtonText { get; }
		public override String SecondButtonText { get; }
		public override String ThirdButtonText { get; }
		public override Boolean HasThirdButton { get; }

		/// <summary>
		/// Two-button form: the first button starts checked, while the third's text and action stay
		/// null and HasThirdButton stays false.
		/// </summary>
		public TripleRadioButtonsViewModel(String firstButtonText, String secondButtonText, 
			Action firstButtonAction, Action secondButtonAction)
		{
			FirstButtonText = firstButtonText;
			SecondButtonText = secondButtonText;
			_firstButtonAction = firstButtonAction;
			_secondButtonAction = secondButtonAction;

			FirstButtonChecked = true;
			SecondButtonChecked = false;
		}

		public TripleRadioButtonsViewModel(String firstButtonText, String secondButtonText, String thirdButtonText,
			Action firstButtonAction, Action secondButtonAction, Action thirdButtonAction) :
			this(firstButtonText, secondButtonText, firstButtonAction, secondButtonAction)
		{
			// Chains to the two-button constructor, so the first button still starts checked.
			ThirdButtonText = thirdButtonText;
			_thirdButtonAction = thirdButtonAction;

			ThirdButtonChecked = false;
			HasThirdButton = true;
		}

		protected override void FirstButtonCommandExecute()
		{
			// A null or false state skips the action, and a null action is skipped too.
			if (FirstButtonChecked.HasValue)
			{
				if ((bool)FirstButtonChecked)
				{
					_firstButtonAction?.Invoke();
				}
			}
		}

		protected override void SecondButtonCommandExecute()
		{
			if (SecondButtonChecked.HasValue)
			{
				if ((bool)SecondButtonChecked)
				{
					_secondButtonAction?.Invoke();
				}
			}
		}

		protected override void ThirdButtonCommandExecute()
		{
			// With the two-button constructor the third action is null, so this does nothing even
			// when checked.
			if (ThirdButtonChecked.HasValue)
			{
				if ((bool)ThirdButtonChecked)
				{
					_thirdButtonAction?.Invoke();
				}
			}
		}
	}
}
