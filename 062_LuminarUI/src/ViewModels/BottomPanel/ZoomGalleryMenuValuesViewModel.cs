/*
 * Runs the gallery's thumbnail-size menu, which has four fixed entries from Small to Largest. At
 * construction it selects the entry matching the given settings' gallery item height. After that
 * it follows PreferredItemHeightChanged events. Zooming in or out looks up the next or previous
 * height from the stored DAM setting, selects that entry and raises Zoom with its height. Every
 * zoom command is enabled only while the gallery module is current, the search dialog is hidden
 * and account mode is off.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Common.Settings;
using Luminar.UI.Interfaces;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Luminar.UI.ViewModels.BottomPanel
{
	public class ZoomGalleryMenuValuesViewModel : ObservableItem, IZoomMenuViewModel
	{
		/// <summary>
		/// Set only by the SearchDialogVisibilityChanged handler and starts false, so zoom stays
		/// enabled until a "visible" event arrives.
		/// </summary>
		private bool _isSearchVisible;

		public string ToolTipText => "Thumbnail size".Translate();
		/// <summary>
		/// Raised with the chosen height on every successful zoom. Listeners are the ones that act
		/// on it.
		/// </summary>
		public event Action<PreferredItemHeightEnum> Zoom;

		private ObservableCollection<ZoomGalleryMenuItem> _zoomMenuItemsList;
		public ObservableCollection<ZoomGalleryMenuItem> ZoomMenuItemsList
		{
			get => _zoomMenuItemsList;
			set => SetProperty(ref _zoomMenuItemsList, value);
		}

		private ZoomGalleryMenuItem _zoomMenuItemSelected;
		public ZoomGalleryMenuItem ZoomMenuItemSelected
		{
			get => _zoomMenuItemSelected;
			set => SetProperty(ref _zoomMenuItemSelected, value);
		}

		private string _zoomValueStr;
		public string ZoomValueStr
		{
			get => _zoomValueStr;
			set => SetProperty(ref _zoomValueStr, value);
		}

		public ZoomGalleryMenuValuesViewModel(IDAMStateSettings settings, IEventAggregator eventAggregator)
		{
			Init(settings, eventAggregator);
		}

		private void Init(IDAMStateSettings settings, IEventAggregator eventAggregator)
		{		
			InitZoomMenuItemsList();

			// Gives null when the saved height is not one of the four entries, and then
			// ZoomValueStr is null too.
			ZoomMenuItemSelected = ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == settings.SelectedGalleryItemHeight);
			ZoomValueStr = ZoomMenuItemSelected?.Name;

			// Both subscriptions deliver on the UI thread, so the handlers can set bound
			// properties directly.
			eventAggregator.GetEvent<SearchDialogVisibilityChanged>()
				.Subscribe(
				OnSearchDialogVisibilityChanged,
				ThreadOption.UIThread);

			eventAggregator.GetEvent<PreferredItemHeightChanged>()
				.Subscribe(OnPreferredItemHeightChanged,
				ThreadOption.UIThread);
		}

		/// <summary>
		/// Does nothing without a selection. Otherwise it raises Zoom, refreshes the label and
		/// sends the height's description as the ThumbnailSize analytics value.
		/// </summary>
		public void ZoomCommandExecute()
		{
			if (ZoomMenuItemSelected == null)
				return;

			Zoom?.Invoke(ZoomMenuItemSelected.PreferredItemHeight);
			ZoomValueStr = ZoomMenuItemSelected.Name;
			Analytics.Send(AnalyticsEventsEnum.ThumbnailSize, ZoomMenuItemSelected.PreferredItemHeight.GetDescription());
		}

		public void ZoomInCommandExecute()
		{
			// The next entry comes from the stored setting, not from the current selection. If no
			// entry matches, the selection becomes null and ZoomCommandExecute returns without
			// raising Zoom.
			ZoomMenuItemSelected = GetNext();
			ZoomCommandExecute();
		}

		public void ZoomOutCommandExecute()
		{
			ZoomMenuItemSelected = GetPrevious();
			ZoomCommandExecute();
		}

		public bool ZoomCommandCanExecute()
		{
			return IsInGalleryMode() &&
				!_isSearchVisible &&
				!AccountNavigationManager.Instance.IsAccountMode();
		}

		/// <summary>
		/// Disabled when the previous entry is the one already selected. The same rule applies to
		/// zoom in.
		/// </summary>
		public bool ZoomOutCommandCanExecute()
		{
			return ZoomMenuItemSelected != GetPrevious() &&
				ZoomCommandCanExecute();
		}

		public bool ZoomInCommandCanExecute()
		{
			return ZoomMenuItemSelected != GetNext() &&
				ZoomCommandCanExecute();
		}

		// The gallery's zoom menu offers no view types.
		public void ViewTypeChangedCommandExecute()
		{
		}

		private void OnSearchDialogVisibilityChanged(bool isVisible)
		{
			_isSearchVisible = isVisible;
		}

		/// <summary>
		/// Heights outside the four entries are ignored, so the previous selection and label are
		/// kept.
		/// </summary>
		private void OnPreferredItemHeightChanged(PreferredItemHeightEnum preferredHeight)
		{
			var newSelectedItem = ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == preferredHeight);

			if(newSelectedItem != null)
			{
				ZoomMenuItemSelected = newSelectedItem;
				ZoomValueStr = newSelectedItem.Name;
			}
		}

		private ZoomGalleryMenuItem GetNext()
		{
			// For example, if the stored height is Medium and GetNext gives Large, this returns
			// the Large entry. If the enum value has no entry in the list, it returns null.
			var nextValue = SettingsProvider.DAMSettings.SelectedGalleryItemHeight.GetNext();

			var result = ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == nextValue);

			return result;
		}

		private ZoomGalleryMenuItem GetPrevious()
		{
			var previousValue = SettingsProvider.DAMSettings.SelectedGalleryItemHeight.GetPrevious();

			var result = ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == previousValue);

			return result;
		}

		private void InitZoomMenuItemsList()
		{
			// Order runs from smallest to largest and sets the order of the menu. Each name is
			// translated once, at construction.
			var list = new List<ZoomGalleryMenuItem>
			{
				new ZoomGalleryMenuItem{Name = "Small".Translate(), PreferredItemHeight = PreferredItemHeightEnum.Small},
				new ZoomGalleryMenuItem{Name = "Medium".Translate(), PreferredItemHeight = PreferredItemHeightEnum.Medium},
				new ZoomGalleryMenuItem{Name = "Large".Translate(), PreferredItemHeight = PreferredItemHeightEnum.Large},
				new ZoomGalleryMenuItem{Name = "Largest".Translate(), PreferredItemHeight = PreferredItemHeightEnum.Largest},
			};

			ZoomMenuItemsList = new ObservableCollection<ZoomGalleryMenuItem>(list);
		}

		private static bool IsInGalleryMode()
		{
			return NavigationManager.Instance.IsCurrentModule(Common.Infrastructure.Enums.NavigationToViewEnum.Gallery);
		}
	}
}
