/*
 * A button view model for auto straighten that passes its text, action, can-execute check and
 * automation id unchanged to InstrumentExecuteButtonViewModel.
 */
namespace Luminar.Instruments.ViewModels.Crop2;

public class AutoStraightenButtonViewModel : InstrumentExecuteButtonViewModel
{
	public AutoStraightenButtonViewModel(string buttonText, Action buttonAction, Func<bool> buttonActionCanExecute, string automationId)
		: base(buttonText, buttonAction, buttonActionCanExecute, automationId)
	{
	}
}
