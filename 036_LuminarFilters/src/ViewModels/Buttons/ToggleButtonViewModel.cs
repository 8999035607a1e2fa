/*
 * Button that toggles an effect between 0 and 10 and mirrors whether its value reads as true,
 * including changes made elsewhere through ValueChanged.
 */
using Luminar.Filters.Models;
using Common.Infrastructure.Extensions;

namespace Luminar.Filters.ViewModels.Buttons
{
	public class ToggleButtonViewModel : CheckButtonViewModel
	{
		private const double CheckButtonValue = 10d;
		private readonly EffectModel _effectModel;

		public ToggleButtonViewModel(EffectModel effectModel) : base(effectModel.Name)
		{
			_effectModel = effectModel;
			effectModel.ValueChanged += UpdateIsChecked;
			Reinit();
		}

		protected override void CheckCommandExecute()
		{
			var value = _effectModel.Value.ToBool() ? 0 : CheckButtonValue;
			_effectModel.UpdateValue(value, true, false);
			// Refreshed directly as well, independent of whether UpdateValue raises ValueChanged.
			UpdateIsChecked();
		}

		public void Reinit()
		{
			UpdateIsChecked();
		}

		protected virtual void UpdateIsChecked()
		{
			IsChecked = _effectModel.Value.ToBool();
		}
	}
}
