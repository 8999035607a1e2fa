/*
 * Drives the gallery's thumbnail-size menu, which has four fixed entries mapping names to
 * PreferredItemHeightEnum values. The selected entry starts from the height in the injected
 * settings. ZoomCommandExecute raises Zoom with the selected height and updates the displayed
 * name. Zoom in and zoom out step to the neighbour of the height stored in the global DAM
 * settings, not the neighbour of the current selection. Every can-execute check requires the
 * gallery module to be active and search to be hidden.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Presets;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Events;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Interfaces_Code;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.PreviewImage.Interfaces;
using Luminar.UI.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Luminar.UI.ViewModels.TopToolBar
{
    /// <summary>
    /// Pairs a display name with a thumbnail height. It has plain auto-properties with no change
    /// notification.
    /// </summary>
    public class ZoomGalleryMenuItem
    {
        public string Name { get; set; }
        public PreferredItemHeightEnum PreferredItemHeight { get; set; }
    }

    public class ZoomGalleryMenuValuesViewModel : ObservableItem, IZoomMenuViewModel
    {
        /// <summary>
        /// Raised with the chosen height; reacting to it, such as resizing thumbnails, is up to
        /// subscribers.
        /// </summary>
        public event Action<PreferredItemHeightEnum> Zoom;

        private readonly IDAMPanelsVisibilityManager _panelsVisibilityManager;

        private ObservableCollection<ZoomGalleryMenuItem> _zoomMenuItemsList;

        public string ToolTipText { get { return TranslatorExtension.Translate("Thumbnail size"); } }

        public ObservableCollection<ZoomGalleryMenuItem> ZoomMenuItemsList
        {
            get { return _zoomMenuItemsList; }
            set { SetProperty(ref _zoomMenuItemsList, value); }
        }

        private ZoomGalleryMenuItem _zoomMenuItemSelected;
        public ZoomGalleryMenuItem ZoomMenuItemSelected
        {
            get { return _zoomMenuItemSelected; }
            set { SetProperty(ref _zoomMenuItemSelected, value); }
        }

        private string _zoomValueStr;
        public string ZoomValueStr
        {
            get { return _zoomValueStr; }
            set { SetProperty(ref _zoomValueStr, value); }
        }

        public ZoomGalleryMenuValuesViewModel(IDAMPanelsVisibilityManager panelsVisibilityManager, IDAMStateSettings settings)
        {
            _panelsVisibilityManager = panelsVisibilityManager.OrThrowIfNull(nameof(panelsVisibilityManager));

            Init(settings);
        }

        private void Init(IDAMStateSettings settings)
        {
            // Init gallery zoom section
            InitZoomMenuItemsList();


            // If no entry matches the stored height, the selection and ZoomValueStr stay null, and
            // ZoomCommandExecute does nothing until an item is chosen.
            var zoomMenuItemSelect = ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == settings.SelectedGalleryItemHeight);
            ZoomMenuItemSelected = zoomMenuItemSelect;
            ZoomValueStr = ZoomMenuItemSelected?.Name;
        }

        public void ZoomCommandExecute()
        { 
            // The null check also covers the case where GetNext or GetPrevious found no entry and
            // set the selection to null.
            if (ZoomMenuItemSelected != null)
            {
                Zoom?.Invoke(ZoomMenuItemSelected.PreferredItemHeight);
                ZoomValueStr = ZoomMenuItemSelected.Name;
            }
        }

        public void ZoomInCommandExecute()
        {
            // If no entry matches the next height, the selection is cleared to null and no Zoom
            // event is raised.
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
            return IsInGalleryMode() && !_panelsVisibilityManager.IsSearchVisible;
        }

        public bool ZoomOutCommandCanExecute()
        {
            // This is a reference comparison: zoom-out is disabled when the previous lookup
            // returns the same instance as the current selection, or when both are null.
            return ZoomMenuItemSelected != GetPrevious() && ZoomCommandCanExecute();
        }

        public bool ZoomInCommandCanExecute()
        {
            return ZoomMenuItemSelected != GetNext() && ZoomCommandCanExecute();
        }

        private ZoomGalleryMenuItem GetNext()
        {
            // The neighbour comes from SettingsProvider.DAMSettings rather than from
            // ZoomMenuItemSelected. This class never writes that setting, so repeated zoom-in
            // moves further only if the stored height changes between calls.
            var next = SettingsProvider.DAMSettings.SelectedGalleryItemHeight.GetNext();
            return ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == next);
        }

        private ZoomGalleryMenuItem GetPrevious()
        {
            var previous = SettingsProvider.DAMSettings.SelectedGalleryItemHeight.GetPrevious();
            return ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == previous);
        }

        private void InitZoomMenuItemsList()
        {
            // Listed from smallest to largest. The enum value Middle is shown as "Medium".
            var collection = new List<ZoomGalleryMenuItem>
                {
                    new ZoomGalleryMenuItem
                    {
                        Name = TranslatorExtension.Translate("Small"),
                        PreferredItemHeight = PreferredItemHeightEnum.Small
                    },
                    new ZoomGalleryMenuItem
                    {
                        Name = TranslatorExtension.Translate("Medium"),
                        PreferredItemHeight = PreferredItemHeightEnum.Middle
                    },
                    new ZoomGalleryMenuItem
                    {
                        Name = TranslatorExtension.Translate("Large"),
                        PreferredItemHeight = PreferredItemHeightEnum.Large
                    },
                    new ZoomGalleryMenuItem
                    {
                        Name = TranslatorExtension.Translate("Largest"),
                        PreferredItemHeight = PreferredItemHeightEnum.Largest
                    },
                };

            // Names are translated once, when this list is built, so they keep the language active
            // at construction.
            ZoomMenuItemsList = new ObservableCollection<ZoomGalleryMenuItem>(collection);
        }

        private static bool IsInGalleryMode()
        {
            // Asks the navigation manager singleton whether the DAM gallery module is the current
            // view.
            return NavigationManager.Instance.IsCurrentModule(Common.Infrastructure.Enums.NavigationToViewEnum.DAM_Gallery);
        }
    }

}
