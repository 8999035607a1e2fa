/*
 * Three-button radio group for the refinement mode, with a setter that maps a RefinementMode onto
 * the checked flags.
 */
using Common.ImageProcessing.Primitives;
using System;

namespace Luminar.Filters.ViewModels.Buttons
{
	public class RefinementModeRadioButtonsViewModel : TripleRadioButtonsViewModel
	{
		/// <summary>
		/// Always true here, independent of the base constructor's own assignment.
		/// </summary>
		public override Boolean HasThirdButton { get; } = true;

		public RefinementModeRadioButtonsViewModel(String firstButtonText, String secondButtonText, String thirdButtonText,
			Action firstButtonAction, Action secondButtonAction, Action thirdButtonAction) :
			base(firstButtonText, secondButtonText, thirdButtonText, firstButtonAction, secondButtonAction, thirdButtonAction)
		{
		}

		public void SetRefinementMode(RefinementMode refinementMode)
		{
			// Order of buttons: Transition, then Object, then Background.
			FirstButtonChecked = refinementMode == RefinementMode.Transition;
			// Exactly one flag ends up true for these three modes; any other mode clears all
			// three.
			SecondButtonChecked = refinementMode == RefinementMode.Object;
			ThirdButtonChecked = refinementMode == RefinementMode.Background;
		}
	}
}
