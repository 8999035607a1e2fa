/*
 * Backs the gallery thumbnail-size menu: four translated size names mapped to preferred item
 * heights. The selection starts from the height stored in DAMSettings. Zoom in and out pick
 * neighbours of that stored height, then raise Zoom with the chosen height and update the
 * displayed label. Applying the height is left to the Zoom subscriber, and GalleryZoomScaleChanged
 * brings the selection back in line when the height changes elsewhere. Each can-execute check
 * requires the gallery view to be current.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.Interfaces;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Galleries;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Luminar.DAM.TopToolBar.ViewModels
{
    /// <summary>
    /// One menu entry pairing a display name with the thumbnail height it selects.
    /// </summary>
    public class ZoomGalleryMenuItem
    {
        public string Name { get; set; }

        public PreferredItemHeightEnum PreferredItemHeight { get; set; }
    }

    public class ZoomGalleryMenuValuesViewModel : ObservableItem, IZoomMenuViewModel
    {
        /// <summary>
        /// Raised with the height to apply; this view model does not write it to settings itself.
        /// </summary>
        public event Action<PreferredItemHeightEnum> Zoom;

        private ObservableCollection<ZoomGalleryMenuItem> _zoomMenuItemsList;
        public ObservableCollection<ZoomGalleryMenuItem> ZoomMenuItemsList
        {
            get => _zoomMenuItemsList;
            set
            {
                if (_zoomMenuItemsList != value)
                {
                    _zoomMenuItemsList = value;
                    RaisePropertyChanged(() => ZoomMenuItemsList);
                }
            }
        }

        private ZoomGalleryMenuItem _zoomMenuItemSelected;
        public ZoomGalleryMenuItem ZoomMenuItemSelected
        {
            get => _zoomMenuItemSelected;

            set
            {
                if (_zoomMenuItemSelected != value)
                {
                    _zoomMenuItemSelected = value;
                    RaisePropertyChanged(() => ZoomMenuItemSelected);
                }
            }
        }

        /// <summary>
        /// Label text for the applied size; it changes only at initialisation and when a zoom is
        /// executed, not when the selection alone changes.
        /// </summary>
        private string _zoomValueStr;

        public string ZoomValueStr
        {
            get => _zoomValueStr;

            set
            {
                if (_zoomValueStr != value)
                {
                    _zoomValueStr = value;
                    RaisePropertyChanged(() => ZoomValueStr);
                }
            }
        }

        public ZoomGalleryMenuValuesViewModel()
        {
            Init();
        }

        /// <summary>
        /// Syncs the selection with an externally changed height, for example ItemHeight170 selects
        /// Large. A height with no entry clears the selection, and the label is left as it was.
        /// </summary>
        public void GalleryZoomScaleChanged(PreferredItemHeightEnum value)
        {
            var selectedItem = ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == value);
            if (selectedItem != null)
            {
                var menuItem = ZoomMenuItemsList.FirstOrDefault(x => x.Name == selectedItem.Name);

                if (ZoomMenuItemSelected != menuItem)
                {
                    ZoomMenuItemSelected = menuItem;
                }
            }
            else
            {
                ZoomMenuItemSelected = null;
            }
        }

        private void Init()
        {
            InitZoomMenuItemsList();

            // If the stored height has no matching entry, the selection and the label both start
            // as null.
            var selectedMenuTtem = ZoomMenuItemsList
                .FirstOrDefault(x => x.PreferredItemHeight == DAMSettings.Instance.SelectedGalleryItemHeight);

            ZoomMenuItemSelected = selectedMenuTtem;
            ZoomValueStr = ZoomMenuItemSelected?.Name;
        }

        /// <summary>
        /// Without a selection nothing is raised and the label keeps its last value.
        /// </summary>
        public void ZoomCommandExecute()
        {
            if (ZoomMenuItemSelected != null)
            {                
                Zoom?.Invoke(ZoomMenuItemSelected.PreferredItemHeight);
                ZoomValueStr = ZoomMenuItemSelected.Name;
            }
        }

        /// <summary>
        /// The neighbour is computed from the stored setting, not from the selected item, so
        /// repeated steps move further only if DAMSettings is updated between them.
        /// </summary>
        public void ZoomInCommandExecute()
        {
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
            return IsInGalleryMode();
        }

        /// <summary>
        /// Disabled when the neighbour found is the selected item itself, and otherwise only
        /// outside the gallery view.
        /// </summary>
        public bool ZoomOutCommandCanExecute()
        {
            return ZoomMenuItemSelected != GetPrevious() && ZoomCommandCanExecute();
        }

        public bool ZoomInCommandCanExecute()
        {
            return ZoomMenuItemSelected != GetNext() && ZoomCommandCanExecute();
        }

        private ZoomGalleryMenuItem GetNext()
        {
            var nextValue = DAMSettings.Instance.SelectedGalleryItemHeight.GetNext();
            return ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == nextValue);
        }

        private ZoomGalleryMenuItem GetPrevious()
        {
            var previousValue = DAMSettings.Instance.SelectedGalleryItemHeight.GetPrevious();
            return ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == previousValue);
        }

        /// <summary>
        /// Entries run from smallest to largest; the neighbour lookups match by height, not by list
        /// position.
        /// </summary>
        private void InitZoomMenuItemsList()
        {
            var zoomMenuItems = new List<ZoomGalleryMenuItem>
            {
                new ZoomGalleryMenuItem
                {
                    Name = "Small".Translate(), PreferredItemHeight = PreferredItemHeightEnum.ItemHeight92
                },
                new ZoomGalleryMenuItem
                {
                    Name = "Medium".Translate(), PreferredItemHeight = PreferredItemHeightEnum.ItemHeight110
                },
                new ZoomGalleryMenuItem
                {
                    Name = "Large".Translate(), PreferredItemHeight = PreferredItemHeightEnum.ItemHeight170
                },
                new ZoomGalleryMenuItem
                {
                    Name = "Largest".Translate(), PreferredItemHeight = PreferredItemHeightEnum.ItemHeight270
                },
            };

            ZoomMenuItemsList = new ObservableCollection<ZoomGalleryMenuItem>(zoomMenuItems);
        }

        private static bool IsInGalleryMode()
        {
            return NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.GalleryView);
        }
    }
}
