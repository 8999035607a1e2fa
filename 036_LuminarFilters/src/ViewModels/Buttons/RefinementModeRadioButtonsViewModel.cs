using Common.ImageProcessing.Primitives;
using System;

namespace Luminar.Filters.ViewModels.Buttons
{
	public class RefinementModeRadioButtonsViewModel : TripleRadioButtonsViewModel
	{
		public override Boolean HasThirdButton { get; } = true;

		public RefinementModeRadioButtonsViewModel(String firstButtonText, String secondButtonText, String thirdButtonText,
			Action firstButtonAction, Action secondButtonAction, Action thirdButtonAction) :
			base(firstButtonText, secondButtonText, thirdButtonText, firstButtonAction, secondButtonAction, thirdButtonAction)
		{
		}

		/// <summary>
		/// Exactly one button ends up checked. Any other mode value leaves all three unchecked.
		/// </summary>
		public void SetRefinementMode(RefinementMode refinementMode)
		{
			// Order of buttons: Subtract, then Add, then Base.
			FirstButtonChecked = refinementMode == RefinementMode.Subtract;
			SecondButtonChecked = refinementMode == RefinementMode.Add;
			ThirdButtonChecked = refinementMode == RefinementMode.Base;
		}
	}
}
