/*
 * Backs the zoom menu. It holds a fixed list of items (Fit to Screen, a separator, then
 * percentages from 25 to 1200), tracks the selected item and the percent text, and raises ZoomIn,
 * ZoomOut and Zoom for the host to act on. The host reports scale changes through ZoomScaleChanged
 * and keeps the Fit to Screen item's value current through SetFitToScreenValue, so that a fitted
 * scale can select that item. Whether commands are enabled depends on the current navigation
 * module and on the optional IsCanZoomIn and IsCanZoomOut predicates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Luminar.UI.DataModels;
using Luminar.UI.Interfaces;
using Action = System.Action;

namespace Luminar.UI.ViewModels
{
    public class ZoomMenuValuesViewModel : ObservableItem, IZoomMenuViewModel
    {
        /// <summary>
        /// Translated once. It serves both as the item's label and as the key used to find that
        /// item again.
        /// </summary>
        private readonly string _fitToScreen = TranslatorExtension.Translate("Fit to Screen");

        #region Events

        public event Action ZoomIn;
        public event Action ZoomOut;
        public event Action<double> Zoom;

        #endregion Events

        #region Properties

        public string ToolTipText => TranslatorExtension.Translate("Zoom");

        #region Move to another component

        /// <summary>
        /// Optional predicates set by the host. Null means the direction is allowed.
        /// </summary>
        public Func<bool> IsCanZoomIn;
        public Func<bool> IsCanZoomOut;

        #endregion Move to another component

        public ObservableCollection<ZoomMenuItem> ZoomMenuItemsList
        {
            get => _zoomMenuItemsList;
            set => SetProperty(ref _zoomMenuItemsList, value);
        }

        public ZoomMenuItem ZoomMenuItemSelected
        {
            get => _zoomMenuItemSelected;
            set => SetProperty(ref _zoomMenuItemSelected, value);
        }

        public string ZoomValueStr
        {
            get => _zoomValueStr;
            set => SetProperty(ref _zoomValueStr, value);
        }

        public bool IsUserSetValue => _isUserSetValue;

        #endregion Properties

        #region Fields

        private ObservableCollection<ZoomMenuItem> _zoomMenuItemsList;
        private ZoomMenuItem _zoomMenuItemSelected;
        private string _zoomValueStr;

        /// <summary>
        /// If user select a value, and program calculate a new value - auto select is making new value not "Fit to Screen"
        /// </summary>
        public bool _isUserSetValue;

        #endregion Fields

        #region Constructor

        public ZoomMenuValuesViewModel()
        {
            Init();
            // The text shows "0%" until the first scale is reported.
            SetZoomValueStr(0);
        }

        #endregion Constructor

        #region Methods

        public void ZoomScaleChanged(double value)
        {
            _isUserSetValue = false;

            // Matching uses exact double equality. A scale of 0.5 selects "50%", while 0.55
            // matches nothing and clears the selection.
            var toolTipItemResult = ZoomMenuItemsList.FirstOrDefault(x => x.Value == value);
            if (toolTipItemResult is not null)
            {
                // A second lookup by Name returns the first item that has the matched item's name.
                var zoomItemResult = ZoomMenuItemsList.FirstOrDefault(x => x.Name == toolTipItemResult.Name);
                if (ZoomMenuItemSelected != zoomItemResult)
                {
                    ZoomMenuItemSelected = zoomItemResult;
                }
            }
            else
            {
                ZoomMenuItemSelected = null;
            }

            SetZoomValueStr(value);
            _isUserSetValue = true;
        }

        /// <summary>
        /// Set value for fit to screen item
        /// </summary>
        public void SetFitToScreenValue(double value)
        {
            // Finds the Fit to Screen item by its translated label. If no item has that label,
            // nothing changes.
            var test = ZoomMenuItemsList.FirstOrDefault(x => x.Name == _fitToScreen);
            if (test is not null)
            {
                test.Value = value;
            }
        }

        private void Init()
        {
            // The item order in the list is the order shown in the menu.
            List<ZoomMenuItem> menuItemList = new List<ZoomMenuItem>();
            AddValue(menuItemList, _fitToScreen);
            AddSeparator(menuItemList);
            AddValue(menuItemList, 25);
            AddValue(menuItemList, 50);
            AddValue(menuItemList, 100);
            AddValue(menuItemList, 200);
            AddValue(menuItemList, 300);
            AddValue(menuItemList, 600);
            AddValue(menuItemList, 1200);

            ZoomMenuItemsList = new ObservableCollection<ZoomMenuItem>(menuItemList);
            _isUserSetValue = true;
        }

        private void SetZoomValueStr(double value)
        {
            // The scale is shown as a truncated percent. For example, 0.5 gives "50%" and 1.239
            // gives "123%".
            ZoomValueStr = $"{(int)(value * 100)}%";
        }

        private static void AddSeparator(List<ZoomMenuItem> list)
        {
            list.Add(new ZoomMenuItem());
        }

        private static void AddValue(List<ZoomMenuItem> list, double value)
        {
            // The value is stored as a scale factor, for example 200 becomes Name "200%" with
            // Value 2.0, so it compares directly with the scales passed to ZoomScaleChanged.
            list.Add(new ZoomMenuItem { Name = $"{Convert.ToInt32(value)}%", Value = value / 100 });
        }

        private static void AddValue(List<ZoomMenuItem> list, string value)
        {
            // NaN never equals any double, so the Fit to Screen item cannot be matched until
            // SetFitToScreenValue gives it a real value.
            list.Add(new ZoomMenuItem { Name = value, Value = double.NaN });
        }

        #endregion Methods

        #region Commands

        public void ZoomOutCommandExecute()
        {
            ZoomOut?.Invoke();

            Analytics.Send(AnalyticsEventsEnum.Develop_ZoomOut);
        }

       

        public void ZoomInCommandExecute()
        {
            ZoomIn?.Invoke();

            Analytics.Send(AnalyticsEventsEnum.Develop_ZoomIn);
        }

        /// <summary>
        /// Raises Zoom with the selected item's scale. When nothing is selected, no event is raised
        /// and no analytics are sent.
        /// </summary>
        public void ZoomCommandExecute()
        {
            if (ZoomMenuItemSelected != null)
            {
                Zoom?.Invoke(ZoomMenuItemSelected.Value);
                Analytics.Send(AnalyticsEventsEnum.Develop_Zoom);
            }
        }

        public void ViewTypeChangedCommandExecute()
        {
        }

        public bool ZoomCommandCanExecute()
        {
            // Zoom is disabled in the modules listed below and enabled in every other module.
            var current = NavigationManager.Instance.GetCurrentModule();
            switch (current)
            {
                case NavigationToViewEnum.LUT:
                case NavigationToViewEnum.Preset:
                case NavigationToViewEnum.ApplySettings:
                case NavigationToViewEnum.Filter:
                case NavigationToViewEnum.Composition:
                case NavigationToViewEnum.History:
                case NavigationToViewEnum.HighPass:
                case NavigationToViewEnum.Crop:
                case NavigationToViewEnum.Crop_Leave_Confirmation:
                case NavigationToViewEnum.NoVideoPlaybackCapabilitiesView:
                    return false;
                default: return true;
            }
        }

        public bool ZoomOutCommandCanExecute()
        {
            // Both conditions must hold: the module allows zoom, and the host predicate is absent
            // or returns true.
            return ZoomCommandCanExecute() && (IsCanZoomOut is null || IsCanZoomOut.Invoke());
        }

        public bool ZoomInCommandCanExecute()
        {
            return ZoomCommandCanExecute() && (IsCanZoomIn is null || IsCanZoomIn.Invoke());
        }

        #endregion Commands
    }
}
