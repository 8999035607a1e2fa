/*
 * Supplies context-menu item lists for a gallery image, choosing between an accessible and a
 * non-accessible menu set by asking the current image model whether it is accessible.
 * SetCurrentImageModel must run before any of the collection, folder, smart-filter, opened-images
 * or calendar lists is requested, because those read _damImageModel. The model is also forwarded
 * to both menu sets, so whichever one is chosen already knows the image. The trash menu does not
 * depend on the model; it is built once and then returned from a cache.
 */
using System.Collections.Generic;
using Common.Infrastructure.MenuItems;
using Common.Localizer.Helpers;
using Common.MVVM.DataModels;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Gallery.MenuItems.Image.Providers
{
	internal class ImageMenuItemsProvider
	{
		#region Private fields

		private readonly ImageMenuCommandsProvider _commandsProvider;
		private readonly AccessibleImageMenuItems _accessibleImageMenuCollection;
		private readonly NonAccessibleImageMenuItems _nonAccessibleImageMenuCollection;
		private IDAMImageModel _damImageModel;

		#endregion

		/// <summary>
		/// Null until the first GetTrashMenuItems call; afterwards it holds the single list that
		/// every later call returns.
		/// </summary>
		private List<ICommonMenuItem> _trashMenuItems;

		public ImageMenuItemsProvider()
		{
			_commandsProvider = new ImageMenuCommandsProvider();
			_accessibleImageMenuCollection = new AccessibleImageMenuItems();
			_nonAccessibleImageMenuCollection = new NonAccessibleImageMenuItems();
		}

		public List<ICommonMenuItem> GetCollectionMenuItems()
		{
			// Accessibility is re-read on each call, so a model whose accessibility changes gets
			// the other menu set next time.
			return _damImageModel.GetIsAccessible() ? _accessibleImageMenuCollection.GetCollectionMenuItems() : _nonAccessibleImageMenuCollection.GetCollectionMenuItems();
		}

		public List<ICommonMenuItem> GetFolderMenuItems()
		{
			return _damImageModel.GetIsAccessible() ? _accessibleImageMenuCollection.GetFolderMenuItems() : _nonAccessibleImageMenuCollection.GetFolderMenuItems();
		}

		public List<ICommonMenuItem> GetSmartFilterMenuItems()
		{
			return _damImageModel.GetIsAccessible() ? _accessibleImageMenuCollection.GetSmartFilterMenuItems() : _nonAccessibleImageMenuCollection.GetSmartFilterMenuItems();
		}

		public List<ICommonMenuItem> GetOpenedImagesMenuItems()
		{
			return _damImageModel.GetIsAccessible() ? _accessibleImageMenuCollection.GetOpenedImagesMenuItems() : _nonAccessibleImageMenuCollection.GetOpenedImagesMenuItems();
		}

		public List<ICommonMenuItem> GetCalendarMenuItems()
		{
			return _damImageModel.GetIsAccessible() ? _accessibleImageMenuCollection.GetCalendarMenuItems() : _nonAccessibleImageMenuCollection.GetCalendarMenuItems();
		}

		public List<ICommonMenuItem> GetTrashMenuItems()
		{
			if (_trashMenuItems != null)
			{
				// Callers share this list instance, so a change made through one reference shows
				// up in every later result.
				return _trashMenuItems;
			}

			_trashMenuItems = new List<ICommonMenuItem>
			{
				GetRecoverFromTrashMenuItem(),
				MenuItemsCollection.MenuItemsSeparator,
				GetDeleteFromTrashMenuItem()
			};
			return _trashMenuItems;
		}

		public void SetCurrentImageModel(IDAMImageModel imageModel)
		{
			// Both sets get the model, not only the one in use now, because the choice is made
			// later at each Get call.
			_accessibleImageMenuCollection.SetCurrentImageModel(imageModel);
			_nonAccessibleImageMenuCollection.SetCurrentImageModel(imageModel);
			_damImageModel = imageModel;
		}

		protected ICommonMenuItem GetRecoverFromTrashMenuItem()
		{
			// The translated "Put Back" entry is bound to the recover command from the commands
			// provider.
			return new MenuSelectableItem("Put Back".Translate(), _commandsProvider.RecoverFromTrashCommand);
		}

		protected ICommonMenuItem GetDeleteFromTrashMenuItem()
		{
			return new MenuSelectableItem("Delete Forever".Translate(), _commandsProvider.DeleteFromTrashCommand);
		}
	}
}
