/*
 * Drives a blend-mode picker menu for one filter and keeps its checked item in step with the
 * filter model. Init stores the model, subscribes to FilterUpdated, builds the fixed menu and then
 * marks the current mode. The menu must exist before UpdateSelectionBlendMode runs, because that
 * method searches it. Choosing an item passes its mode to the model's SetBlendMode. Whenever the
 * model raises FilterUpdated, the check mark is recomputed from the model's BlendMode, so it
 * reflects the model's state rather than the clicked item directly. Leaving the menu asks the
 * model to end its blend preview.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;
using Common.Localizer.Helpers;
using MiplWrapper;

namespace Luminar.Filters.ViewModels
{
    public class FilterBlendModeViewModel : BaseFilterItem
    {
        #region fields
        private FilterModel _model;
        private DelegateCommand<ICommonMenuItem> _setBlendModeCommand;
        private DelegateCommand<ICommonMenuItem> _previewBlendCommand;
        private DelegateCommand _blendMouseLeaveCommand;
        
        private ObservableCollection<ICommonMenuItem> _blendModeList;
        private ICommonMenuItem _blendModeMenuItemSelected;
        private List<ICommonMenuItem> _blendModeMenuItems;

        private bool _isEnabled;

        #endregion

        #region Properties

        /// <summary>
        /// Read from the model on every access, so it is the value the checked menu item is matched
        /// against.
        /// </summary>
        public MiplBlendMode BlendMode => _model.BlendMode;

        #endregion

        #region Commands

        public DelegateCommand<ICommonMenuItem> SetBlendModeCommand => _setBlendModeCommand ??= new DelegateCommand<ICommonMenuItem>(SetBlendModeCommandExecute);

        public DelegateCommand<ICommonMenuItem> PreviewBlendCommand => _previewBlendCommand ??= new DelegateCommand<ICommonMenuItem>(PreviewBlendCommandExecute);

        public DelegateCommand BlendMouseLeaveCommand => _blendMouseLeaveCommand ??= new DelegateCommand(BlendMouseLeaveExecute);
        #endregion

        /// <summary>
        /// The setter is private, so SetEnabled is the only way callers change it.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            private set { SetProperty(ref _isEnabled, value); }
        }

        public FilterBlendModeViewModel(FilterModel model)
        {
            Init(model);
        }

        /// <summary>
        /// Filter initialization
        /// </summary>
        private void Init(FilterModel model)
        {
            _model = model;
            _model.FilterUpdated += OnFilterModelUpdated;

            // Must run before UpdateSelectionBlendMode, which searches _blendModeMenuItems and
            // would find no list to search otherwise.
            GetBlendModeMenuItems();
            UpdateSelectionBlendMode();
        }

        public void SetEnabled(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        private void OnFilterModelUpdated()
        {
            UpdateSelectionBlendMode();
        }

        public ObservableCollection<ICommonMenuItem> BlendModeList
        {
            get { return _blendModeList; }
            set
            {
                // Compares by reference, so assigning the same collection again raises no
                // notification.
                if (_blendModeList != value)
                {
                    _blendModeList = value;
                    RaisePropertyChanged(nameof(BlendModeList));
                }
            }
        }

        public ICommonMenuItem BlendModeSelectedMenuItem
        {
            get { return _blendModeMenuItemSelected; }
            set
            {
                if (_blendModeMenuItemSelected != value)
                {
                    _blendModeMenuItemSelected = value;
                    RaisePropertyChanged(nameof(BlendModeSelectedMenuItem));
                }
            }
        }

        /// <summary>
        /// Items whose ItemData is not a MiplBlendMode are ignored. The true flag is passed to the
        /// model as given, and the check mark is updated only later through FilterUpdated.
        /// </summary>
        private void SetBlendModeCommandExecute(ICommonMenuItem item)
        {
            if (item.ItemData is MiplBlendMode blendMode)
            {
                _model.SetBlendMode(blendMode, true);
            }
        }

        private void PreviewBlendCommandExecute(ICommonMenuItem item)
        {
        }

        /// <summary>
        /// Only delegates to the model; no view model state changes here.
        /// </summary>
        private void BlendMouseLeaveExecute()
        {
            _model.LeaveBlendModePreview();
        }

        /// <summary>
        /// Unchecks the previous selection first, so at most one item is checked, then takes the
        /// first item whose ItemData equals the model's mode. For example, if the mode changes from
        /// Multiply to Screen, the Multiply item is unchecked and the Screen item is selected and
        /// checked. If nothing matches, the selection becomes null and no item is checked.
        /// </summary>
        private void UpdateSelectionBlendMode()
        {
           
            if (BlendModeSelectedMenuItem is not null)
                BlendModeSelectedMenuItem.IsChecked = false;

            BlendModeSelectedMenuItem = _blendModeMenuItems.FirstOrDefault(x => x.ItemData is not null && (MiplBlendMode)x.ItemData == BlendMode);

            if (BlendModeSelectedMenuItem is not null)
                BlendModeSelectedMenuItem.IsChecked = true;
            
        }

        /// <summary>
        /// Builds 14 selectable modes in five groups split by four separators. Each label is the
        /// enum name run through Translate, and every item shares the same set and preview
        /// commands, which their getters create here on first access.
        /// </summary>
        private void GetBlendModeMenuItems()
        {
            _blendModeMenuItems = new()
            {
                new SelectableMenuItem(MiplBlendMode.Normal,    MiplBlendMode.Normal.ToString().Translate(),    SetBlendModeCommand, PreviewBlendCommand),
                new SelectableMenuItem(MiplBlendMode.Darken,    MiplBlendMode.Darken.ToString().Translate(),    SetBlendModeCommand, PreviewBlendCommand),
                new SelectableMenuItem(MiplBlendMode.Multiply,  MiplBlendMode.Multiply.ToString().Translate(),  SetBlendModeCommand, PreviewBlendCommand),
                new SelectableMenuItem(MiplBlendMode.ColorBurn, MiplBlendMode.ColorBurn.ToString().Translate(), SetBlendModeCommand, PreviewBlendCommand),
                 new MenuSeparator(),
                new SelectableMenuItem(MiplBlendMode.Lighten,   MiplBlendMode.Lighten.ToString().Translate(),   SetBlendModeCommand, PreviewBlendCommand),
                new SelectableMenuItem(MiplBlendMode.Screen,    MiplBlendMode.Screen.ToString().Translate(),    SetBlendModeCommand, PreviewBlendCommand),
                 new MenuSeparator(),
                new SelectableMenuItem(MiplBlendMode.Overlay,   MiplBlendMode.Overlay.ToString().Translate(),   SetBlendModeCommand, PreviewBlendCommand),
                new SelectableMenuItem(MiplBlendMode.SoftLight, MiplBlendMode.SoftLight.ToString().Translate(), SetBlendModeCommand, PreviewBlendCommand),
                new SelectableMenuItem(MiplBlendMode.HardLight, MiplBlendMode.HardLight.ToString().Translate(), SetBlendModeCommand, PreviewBlendCommand),
                 new MenuSeparator(),
                new SelectableMenuItem(MiplBlendMode.Difference,MiplBlendMode.Difference.ToString().Translate(),SetBlendModeCommand, PreviewBlendCommand),
                new SelectableMenuItem(MiplBlendMode.Subtract,  MiplBlendMode.Subtract.ToString().Translate(),  SetBlendModeCommand, PreviewBlendCommand),
                 new MenuSeparator(),
                new SelectableMenuItem(MiplBlendMode.Hue,       MiplBlendMode.Hue.ToString().Translate(),       SetBlendModeCommand, PreviewBlendCommand),
                new SelectableMenuItem(MiplBlendMode.Color,     MiplBlendMode.Color.ToString().Translate(),     SetBlendModeCommand, PreviewBlendCommand),
                new SelectableMenuItem(MiplBlendMode.Luminosity,MiplBlendMode.Luminosity.ToString().Translate(),SetBlendModeCommand, PreviewBlendCommand)
            };

            // The bound list holds the same item instances as _blendModeMenuItems, so IsChecked
            // changes made in UpdateSelectionBlendMode appear in the view.
            BlendModeList = new ObservableCollection<ICommonMenuItem>(_blendModeMenuItems);
        }
    }
}
