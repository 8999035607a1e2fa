/*
 * Sets the provider's not-supported tool names as locked paid tools on the current image composer,
 * but only when that composer belongs to the image selected in the main container. Callers can
 * also ask for the composer's current layer to raise its edits-changed event.
 */
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Luminar.DAM.Core.Containers;

namespace Luminar.DAM.Core.Helpers
{
	public class ToolsLocker : IToolsLocker
	{
		private readonly MainContainer _mainContainer;
		private readonly IImageComposerStorage _composerStorage;
		private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;

		public ToolsLocker(IImageComposerStorage composerStorage,
		                   MainContainer mainContainer,
		                   IFiltersAvailabilityProvider filtersAvailabilityProvider)
		{
			_mainContainer = mainContainer;
			_composerStorage = composerStorage;
			_filtersAvailabilityProvider = filtersAvailabilityProvider;
		}

		public void LockToolsForCurrentComposer(bool needUpdateEdits)
		{
			var composer = _composerStorage.CurrentImageComposer;

			// A composer open for an image other than the selected one is left unchanged.
			if (composer != null && composer.ImageGuid == _mainContainer.SelectedModel?.Guid)
			{
				composer.SetLockedPaidTools(_filtersAvailabilityProvider.NotSupportedToolsNames);

				if (needUpdateEdits)
				{
					composer.CurrentLayer?.RaiseEditsChanged();
				}
			}
		}
	}
}
