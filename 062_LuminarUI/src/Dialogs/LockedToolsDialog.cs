/*
 * Shows a prompt when edits use expired Pro tools and reports whether the user chose to go on
 * without them. Show stores the dialog type and both callbacks in fields, then picks the extension
 * or feature prompt by tool type; the helpers read those fields for texts and settings. In both
 * prompts, Yes publishes a shop event and then runs the cancel callback, No runs the apply
 * callback, and Cancel runs the cancel callback. A ticked checkbox saves an "always apply without
 * Pro" setting for the dialog type, whichever button was pressed.
 */
#region Usings

using System;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces.Dialogs;
using Luminar.DAM.Core.Settings;
using Prism.Events;
using static Common.Localizer.Helpers.TranslatorExtension;

#endregion Usings

namespace Luminar.UI.Dialogs
{
	public class LockedToolsDialog : ILockedToolsDialog
	{
		/// <summary>
		/// English texts used as keys for Translate; the Preset type swaps in the Preset title and
		/// description, and Export swaps in the Export checkbox and button texts.
		/// </summary>
		private const string AlertTitle = "Expired Pro Extensions";
		private const string AlertDescription = "Edits contain expired Pro Extensions. Get access to enjoy full functionality";
		private const string AlertCheckboxText = "Always apply without Pro";
		private const string PresetAlertTitle = "This Preset has Edits made with Pro Extensions";
		private const string PresetAlertDescription = "Get access to enjoy full functionality";
		private const string ExportCheckboxText = "Always export without Pro";
		private const string ProExtensionsButtonText = "Get Pro Extensions";
		private const string ApplyWithoutProButtonText = "Apply without Pro";
		private const string ExportWithoutProButtonText = "Export without Pro";

		private const string FeatureAlertTitle = "Your Pro subscription has expired";
		private const string FeatureAlertDescription = "Please upgrade to use all available features.";
		private const string UpgradeButtonText = "Upgrade";

		private Action _applyAction;

		private Action _cancelAction;

		/// <summary>
		/// Set to true by ApplyWithoutPro and returned by Show.
		/// </summary>
		public bool IsActionApplied { get; private set; }

		private LockedToolsDialogType _dialogType;

		private readonly IEventAggregator _eventAggregator;
		private readonly IDAMSettings _settings;
		private readonly IDialogCreator _dialogCreator;

		public LockedToolsDialog(IEventAggregator eventAggregator, IDAMSettings settings, IDialogCreator dialogCreator)
		{
			_eventAggregator = eventAggregator;
			_settings = settings;
			_dialogCreator = dialogCreator;
		}

		/// <summary>
		/// A tool type other than Extension or Feature shows nothing, runs no callback and returns
		/// false.
		/// </summary>
		public bool Show(LockedToolsDialogType dialogType, Action applyAction, ToolType toolType, Action cancelAction)
		{
			_dialogType = dialogType;
			_applyAction = applyAction;
			_cancelAction = cancelAction;

			switch (toolType)
			{
				case ToolType.Extension:
					ShowLockedExtensionDialog();
					break;
				case ToolType.Feature:
					ShowLockedFeatureDialog();
					break;
				default:
					return false;
			}

			// Read after the modal prompt has closed and its callbacks have run.
			return IsActionApplied;
		}

		private void ShowLockedFeatureDialog()
		{
			// The feature prompt's texts are fixed; unlike the extension prompt, they do not
			// change with the dialog type.
			var info = new MessageBoxInfo(Translate(FeatureAlertTitle), Translate(FeatureAlertDescription))
			{
				Buttons = CustomMessageBoxButton.YesNoCancel,
				ShowCheckbox = true,
				CheckboxText = Translate(AlertCheckboxText),
				YesButtonText = Translate(UpgradeButtonText),
				NoButtonText = Translate(ApplyWithoutProButtonText)
			};

			var result = _dialogCreator.CustomMessageBox.ShowDialog(info);

			// Checked before the buttons, so the choice is saved even when the user picks Upgrade
			// or Cancel.
			if (result.HasFlag(DialogResult.CheckboxChecked))
			{
				AlwaysApplyWithoutProFeatures(true);
			}

			// The flags are tested in the order Yes, No, Cancel; a result with none of them runs
			// neither callback.
			if (result.HasFlag(DialogResult.Yes))
			{
				// The shop event is published first, then the edit is abandoned through the cancel
				// callback.
				GetUpgrade();
				Cancel();
			}
			else if (result.HasFlag(DialogResult.No))
			{
				ApplyWithoutPro();
			}
			else if (result.HasFlag(DialogResult.Cancel))
			{
				Cancel();
			}
		}

		private void ShowLockedExtensionDialog()
		{
			// The title, description, checkbox and No-button texts come from the helpers below,
			// which read the stored dialog type.
			var info = new MessageBoxInfo(GetTitle(), GetDescription())
			{
				Buttons = CustomMessageBoxButton.YesNoCancel,
				ShowCheckbox = true,
				CheckboxText = GetCheckboxText(),
				YesButtonText = Translate(ProExtensionsButtonText),
				NoButtonText = GetApplyWithoutProButtonText()
			};

			var result = _dialogCreator.CustomMessageBox.ShowDialog(info);

			// Same order as the feature prompt: the setting is saved before the pressed button is
			// handled.
			if (result.HasFlag(DialogResult.CheckboxChecked))
			{
				AlwaysApplyWithoutProExtentions(true);
			}

			if (result.HasFlag(DialogResult.Yes))
			{
				GetProExtensions();
				Cancel();
			}
			else if (result.HasFlag(DialogResult.No))
			{
				ApplyWithoutPro();
			}
			else if (result.HasFlag(DialogResult.Cancel))
			{
				Cancel();
			}
		}

		private void Cancel()
		{
			_cancelAction?.Invoke();
		}

		/// <summary>
		/// The flag is set before the callback runs.
		/// </summary>
		private void ApplyWithoutPro()
		{
			IsActionApplied = true;
			_applyAction?.Invoke();
		}

		/// <summary>
		/// Each dialog type has its own setting, and a type not listed in the switch writes
		/// nothing; callers in this class pass true.
		/// </summary>
		private void AlwaysApplyWithoutProExtentions(bool? applyWithoutPro)
		{
			if (applyWithoutPro.HasValue)
			{
				switch (_dialogType)
				{
					case LockedToolsDialogType.DevelopAdjustments:
						_settings.AlwaysApplyWithoutProOnEdit = applyWithoutPro.Value;
						break;
					case LockedToolsDialogType.Preset:
						_settings.AlwaysApplyWithoutProOnPreset = applyWithoutPro.Value;
						break;
					case LockedToolsDialogType.SyncAdjustment:
						_settings.AlwaysApplyWithoutProOnSyncAdjustment = applyWithoutPro.Value;
						break;
					case LockedToolsDialogType.Export:
						_settings.AlwaysApplyWithoutProOnExport = applyWithoutPro.Value;
						break;
				}
			}
		}

		/// <summary>
		/// Same mapping as AlwaysApplyWithoutProExtentions, but it writes the feature settings
		/// instead of the extension ones.
		/// </summary>
		private void AlwaysApplyWithoutProFeatures(bool? applyWithoutPro)
		{
			if (applyWithoutPro.HasValue)
			{
				switch (_dialogType)
				{
					case LockedToolsDialogType.DevelopAdjustments:
						_settings.AlwaysApplyWithoutProFeatureOnEdit = applyWithoutPro.Value;
						break;
					case LockedToolsDialogType.Preset:
						_settings.AlwaysApplyWithoutProFeatureOnPreset = applyWithoutPro.Value;
						break;
					case LockedToolsDialogType.SyncAdjustment:
						_settings.AlwaysApplyWithoutProFeatureOnSyncAdjustment = applyWithoutPro.Value;
						break;
					case LockedToolsDialogType.Export:
						_settings.AlwaysApplyWithoutProFeatureOnExport = applyWithoutPro.Value;
						break;
				}
			}
		}

		private void GetProExtensions()
		{
			// Publishes the extensions-shop event with a false payload; nothing waits for a reply.
			_eventAggregator.GetEvent<ShowExtensionsShopWithCheckout>().Publish(false);
		}

		private void GetUpgrade()
		{
			_eventAggregator.GetEvent<ShowUpgradeShop>().Publish();
		}

		private string GetCheckboxText()
		{
			return _dialogType == LockedToolsDialogType.Export
				? Translate(ExportCheckboxText)
				: Translate(AlertCheckboxText);
		}

		private string GetApplyWithoutProButtonText()
		{
			return _dialogType == LockedToolsDialogType.Export
				? Translate(ExportWithoutProButtonText)
				: Translate(ApplyWithoutProButtonText);
		}

		private string GetDescription()
		{
			return _dialogType == LockedToolsDialogType.Preset
				? Translate(PresetAlertDescription)
				: Translate(AlertDescription);
		}

		private string GetTitle()
		{
			return _dialogType == LockedToolsDialogType.Preset
				? Translate(PresetAlertTitle)
				: Translate(AlertTitle);
		}
	}
}
