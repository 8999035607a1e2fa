/*
 * Switch that toggles an effect between 0 and 100, with a separate command that always turns it
 * off, and events announcing each command.
 */
using Luminar.Filters.Models;
using Common.Infrastructure.Extensions;
using Prism.Commands;
using System;

namespace Luminar.Filters.ViewModels.Buttons
{
	public class ToggleSwitchViewModel : CheckButtonViewModel
	{
		private const double CheckButtonValue = 100d;
		private readonly EffectModel _effectModel;
		private DelegateCommand _uncheckCommand;

		public event EventHandler Checked;
		public event EventHandler Unchecked;

		public DelegateCommand UnCheckCommand => _uncheckCommand ?? (_uncheckCommand = new DelegateCommand(UncheckCommandExecute));

		public ToggleSwitchViewModel(EffectModel effectModel) : base(effectModel.Name)
		{
			_effectModel = effectModel;
			// Keeps IsChecked in step with value changes from other sources.
			effectModel.ValueChanged += UpdateIsChecked;
			UpdateIsChecked();
		}

		protected override void CheckCommandExecute()
		{
			var value = _effectModel.Value.ToBool() ? 0 : CheckButtonValue;
			_effectModel.UpdateValue(value, true, false);
			UpdateIsChecked();
			// Raised after every toggle, including one that turned the switch off.
			Checked?.Invoke(this, EventArgs.Empty);
		}

		private void UncheckCommandExecute()
		{
			// Writes 0 even if already off, so Unchecked fires regardless of the previous state.
			_effectModel.UpdateValue(0d, true, false);
			UpdateIsChecked();
			Unchecked?.Invoke(this, EventArgs.Empty);
		}

		private void UpdateIsChecked()
		{
			IsChecked = _effectModel.Value.ToBool();
		}
	}
}
