/*
 * Reports whether an image's edit state or a preset uses tools from the filters availability
 * provider's not-supported lists, and whether they are extension or feature tools. State checks go
 * ahead only when the state has a state file and the provider lists some not-supported tools; the
 * locked paid tools handler then does the matching. The current-state methods read their state
 * from the state manager, so they follow whatever image is current there.
 */
using System.Collections.Generic;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Luminar.DAM.Core.Interfaces.Managers;

namespace Luminar.DAM.Core.Helpers
{
	public class LockedToolsHelper : ILockedToolsHelper
	{
		private readonly IStateManager _stateManager;
		private readonly ILockedPaidToolsHandler _lockedPaidToolsHandler;
		private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;

		public LockedToolsHelper(IStateManager stateManager,
		                         ILockedPaidToolsHandler lockedPaidToolsHandler,
		                         IFiltersAvailabilityProvider filtersAvailabilityProvider)
		{
			_stateManager = stateManager;
			_lockedPaidToolsHandler = lockedPaidToolsHandler;
			_filtersAvailabilityProvider = filtersAvailabilityProvider;
		}

		public bool CurrentStateHasLockedTools(bool skipAlreadyLockedEdits = false)
		{
			var imageStateSettings = _stateManager.GetCurrentImageStateSettings();
			return StateHasLockedTools(imageStateSettings, skipAlreadyLockedEdits);
		}

		public ToolType GetCurrentStateLockedToolsType(bool skipAlreadyLockedEdits = false)
		{
			var imageStateSettings = _stateManager.GetCurrentImageStateSettings();
			return GetStateLockedToolsType(imageStateSettings, skipAlreadyLockedEdits);
		}

		/// <summary>
		/// Extension tools are checked before feature tools, so a state using both kinds reports
		/// Extensions; Default means neither list matched.
		/// </summary>
		public ToolType GetStateLockedToolsType(StateSettings state, bool skipAlreadyLockedEdits = false)
		{
			var tools = _filtersAvailabilityProvider.NotSupportedExtensionToolsNames;

			if (StateHasLockedTools(state, skipAlreadyLockedEdits, tools))
			{
				return ToolType.Extensions;
			}

			tools = _filtersAvailabilityProvider.NotSupportedFeatureToolsNames;

			if (StateHasLockedTools(state, skipAlreadyLockedEdits, tools))
			{
				return ToolType.Features;
			}

			return ToolType.Default;
		}

		/// <summary>
		/// Any type other than Default counts as locked, which fits the three values
		/// GetStateLockedToolsType and GetPresetLockedToolsType return.
		/// </summary>
		public bool HasLockedTool(ToolType toolType)
		{
			return toolType != ToolType.Default;
		}

		/// <summary>
		/// A passed list narrows the match to those tools; null falls back to the full
		/// not-supported list.
		/// </summary>
		public bool StateHasLockedTools(StateSettings state, bool skipAlreadyLockedEdits = false,
		                                IReadOnlyList<string> notSupportedTools = null)
		{
			notSupportedTools = notSupportedTools ?? _filtersAvailabilityProvider.NotSupportedToolsNames;

			// The gate always checks the full not-supported list, not the narrowed one, so a state
			// with no state file returns false for every list.
			if (!LockedToolsUpdateIsNeeded(state))
			{
				return false;
			}

			return _lockedPaidToolsHandler.StateContainsLockedPaidTools(state, notSupportedTools, skipAlreadyLockedEdits);
		}

		/// <summary>
		/// Null when the current state has no state file; otherwise the provider's full
		/// not-supported list, as GetNotSupportedTools returns.
		/// </summary>
		public IReadOnlyList<string> GetLockedTools()
		{
			IReadOnlyList<string> lockedTools = null;

			if (!string.IsNullOrEmpty(_stateManager.GetCurrentImageStateSettings().StateFile))
			{
				lockedTools = _filtersAvailabilityProvider.NotSupportedToolsNames;
			}

			return lockedTools;
		}

		public IReadOnlyList<string> GetNotSupportedTools()
		{
			return _filtersAvailabilityProvider.NotSupportedToolsNames;
		}

		/// <summary>
		/// Same order and result as GetStateLockedToolsType, but for a preset there is no
		/// state-file gate; a list IsNullOrEmpty reports as empty is skipped instead of being
		/// passed to the handler.
		/// </summary>
		public ToolType GetPresetLockedToolsType(PresetSettings presetSettings)
		{
			var tools = _filtersAvailabilityProvider.NotSupportedExtensionToolsNames;

			if (!tools.IsNullOrEmpty() &&
			    _lockedPaidToolsHandler.PresetContainsLockedPaidTools(presetSettings, tools))
			{
				return ToolType.Extensions;
			}

			tools = _filtersAvailabilityProvider.NotSupportedFeatureToolsNames;

			if (!tools.IsNullOrEmpty() &&
			    _lockedPaidToolsHandler.PresetContainsLockedPaidTools(presetSettings, tools))
			{
				return ToolType.Features;
			}

			return ToolType.Default;
		}

		#region Private Functions
		/// <summary>
		/// True only when the state has a state file and the provider has at least one
		/// not-supported tool name.
		/// </summary>
		private bool LockedToolsUpdateIsNeeded(StateSettings state)
		{
			var notSupportedTools = _filtersAvailabilityProvider.NotSupportedToolsNames;
			return !string.IsNullOrEmpty(state.StateFile) && notSupportedTools != null &&
			       notSupportedTools.HasItems();
		}
		#endregion
	}
}
