/*
 * Drives the crop aspect picker, which holds the fixed aspect modes followed by recent custom
 * width:height ratios kept in settings. A pick in the UI goes through CropModeCommand to
 * SetCropMode, which may open the custom-ratio dialog and then sends the request through
 * CropModeModel to the shared crop image model. The selection is not changed there; it follows the
 * crop engine's change event, which CropModeChanged matches to a list item and records as the
 * fallback for a cancelled dialog. Rotating the aspect is enabled only after the crop control
 * reports it is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Common.Crop.Models;
using Common.Crop.Views;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Settings;
using Luminar.Filters.ViewModels.Base;
using Luminar.Instruments.Models;
using Prism.Commands;
using Common.Localizer.Helpers;
using Luminar.Core.Interfaces.Tutorial;

namespace Luminar.Instruments.ViewModels.Crop
{
    public class CropModeViewModel : BaseFilterItem
    {
        /// <summary>
        /// Caps the number of Ratio_W_H entries when TryAddRecentCustomRatio adds one; ratios
        /// loaded from settings at construction are not trimmed to it.
        /// </summary>
        private const int MaxRecentCustomRatios = 5;
        private readonly IHintExecutor _hintExecutor;
        private readonly IDispatcher _dispatcher;
        private ObservableCollection<CropModeItemDataModel> _cropModesList;
        private double _cropRatioWidth;
        private double _cropRatioHeight;
        /// <summary>
        /// Holds the selection to restore when the custom-ratio dialog is cancelled; it is
        /// refreshed after each change event in CropModeChanged.
        /// </summary>
        private CropModeItemDataModel _cropModePrevious;
        private CropModeItemDataModel _cropMode;
        private bool _isLockCropSize;
        /// <summary>
        /// True only while the CropMode setter raises PropertyChanged, so that a CropModeCommand
        /// fired in reaction to a programmatic selection is ignored.
        /// </summary>
        private bool _isCropModeAutoChange;
        private bool _isCropControlLoaded;

        private CropModeModel _model;

        #region Properties

        public bool IsCropControlLoaded
        {
            get
            {
                return _isCropControlLoaded;
            }
            set
            {
                SetProperty(ref _isCropControlLoaded, value);
            }
        }

        /// <summary>
        /// Translated once in the constructor into Caption.
        /// </summary>
        private const string _caption = "Aspect: ";
        public string Caption { get; private set; }

        public ObservableCollection<CropModeItemDataModel> CropModesList => _cropModesList;

        public CropModeItemDataModel CropMode
        {
            get
            {
                return _cropMode;
            }
            set
            {
                if (_cropMode != value)
                {
                    _cropMode = value;

                    // The flag brackets the notification so that CropModeCommandExecute ignores
                    // the selection change it triggers; without it, setting CropMode in code could
                    // re-enter SetCropMode if the view fires the command on selection change.
                    _isCropModeAutoChange = true;
                    RaisePropertyChanged(nameof(CropMode));
                    _isCropModeAutoChange = false;

                    // The size lock is on for null and for every mode except Original.
                    IsLockCropSize = CropMode is null || CropMode.CropMode != CropModeEnum.Original;
                }
            }
        }

        public bool IsLockCropSize
        {
            get => _isLockCropSize;
            set => SetProperty(ref _isLockCropSize, value);
        }

        /// <summary>
        /// Edited through the custom-aspect dialog, whose DataContext is this view model, and read
        /// in SetCropMode once the dialog is confirmed.
        /// </summary>
        public double CropRatioWidth
        {
            get
            {
                return _cropRatioWidth;
            }
            set
            {
                SetProperty(ref _cropRatioWidth, value);
            }
        }

        public double CropRatioHeight
        {
            get
            {
                return _cropRatioHeight;
            }
            set
            {
                SetProperty(ref _cropRatioHeight, value);
            }
        }

        private DelegateCommand<CropModeItemDataModel> _cropModeCommand;
        public DelegateCommand<CropModeItemDataModel> CropModeCommand =>
            _cropModeCommand ?? (_cropModeCommand = new DelegateCommand<CropModeItemDataModel>(CropModeCommandExecute));

        private DelegateCommand _rotateCropCommand;
        public DelegateCommand RotateCropCommand =>
            _rotateCropCommand ?? (_rotateCropCommand = new DelegateCommand(RotateCropCommandExecute, RotateCropCommandCanExecute));
        
        #endregion Properties

        /// <summary>
        /// Raised after each crop-mode change event has been applied to the selection.
        /// </summary>
        public event Action CropModeValueChanged;

        public CropModeViewModel(CropImageModel cropImageModel, IHintExecutor hintExecutor, IDispatcher dispatcher)
        {
            _hintExecutor = hintExecutor;
            _dispatcher = dispatcher;

            _model = new CropModeModel(cropImageModel);
            // The callback is hooked up before anything else, because CropModeModel drops incoming
            // changes while its callback is null.
            _model.CropModeChanged = CropModeChanged;

            // The same instance is selected and placed in the list, so the selection matches a
            // list item by reference and SetCropMode's ReferenceEquals check catches a repeated
            // pick of Original.
            CropModeItemDataModel originalCropMode = new CropModeItemDataModel(CropModeEnum.Original);
            CropMode = originalCropMode;
            _cropModePrevious = CropMode;

            var recentRatios = GetRecentCropRatios();

            _cropModesList = new ObservableCollection<CropModeItemDataModel>()
            {
                new CropModeItemDataModel(CropModeEnum.Freeform),
                originalCropMode,
                new CropModeItemDataModel(CropModeEnum.Auto),
                new CropModeItemDataModel(CropModeEnum.Ratio_2_3),
                new CropModeItemDataModel(CropModeEnum.Ratio_3_2),
                new CropModeItemDataModel(CropModeEnum.Ratio_3_4),
                new CropModeItemDataModel(CropModeEnum.Ratio_4_3),
                new CropModeItemDataModel(CropModeEnum.Ratio_3_5),
                new CropModeItemDataModel(CropModeEnum.Ratio_5_3),
                new CropModeItemDataModel(CropModeEnum.Ratio_4_5),
                new CropModeItemDataModel(CropModeEnum.Ratio_5_4),
                new CropModeItemDataModel(CropModeEnum.Ratio_1_1),
                new CropModeItemDataModel(CropModeEnum.Ratio_16_9),
                new CropModeItemDataModel(CropModeEnum.Ratio_9_16),
                new CropModeItemDataModel(CropModeEnum.Custom),
            };

            // GetRecentCropRatios returns null, not an empty list, when settings hold no ratios.
            if (recentRatios is not null)
            {
                // Append after the last item.
                _cropModesList.AddRange(recentRatios);
            }

            Caption = _caption.Translate();

            var commonCommandMediator = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            // Keeps RotateCropCommand's enabled state in step with the crop control.
            cropImageModel.CropControlLoaded += OnCropControlLoaded;
            // The shared CropAspectRotate action calls the execute method directly, so it reaches
            // the model the same way RotateCropCommand does.
            commonCommandMediator.ModesCommands.CropAspectRotate.ActionExecute = () => RotateCropCommandExecute();
        }

        private void OnCropControlLoaded(bool isLoaded)
        {
            IsCropControlLoaded = isLoaded;
            RotateCropCommand?.RaiseCanExecuteChanged();
        }

        private void CropModeCommandExecute(CropModeItemDataModel cropMode)
        {
            // Ignores null and ignores picks made while the CropMode setter is notifying.
            if (_isCropModeAutoChange || cropMode == null)
            {
                return;
            }

            SetCropMode(cropMode, false);
        }

        /// <summary>
        /// Builds the request for the crop engine and sends it without changing CropMode. Width and
        /// height stay NaN for fixed modes. When a user picks Custom, the sizes come from a modal
        /// dialog and the pick becomes a Ratio_W_H item; a Ratio_W_H item carries its own sizes.
        /// When isSilent is true, Custom skips the dialog and goes on with NaN sizes.
        /// </summary>
        private void SetCropMode(CropModeItemDataModel cropMode, bool isSilent = true)
        {
            // Picking the current item again does nothing, except for Custom, which reopens the
            // dialog every time.
            if (ReferenceEquals(cropMode, CropMode) && cropMode.CropMode != CropModeEnum.Custom)
            {
                return;
            }

            double width = double.NaN;
            double height = double.NaN;

            if (cropMode.CropMode == CropModeEnum.Custom && !isSilent)
            {
                // Logic for custom.
                var cropCustomAspectView = new CropCustomAspectView() { DataContext = this };
                cropCustomAspectView.Owner = Application.Current.MainWindow;
                bool? dialogResult = cropCustomAspectView.ShowDialog();

                // Both a null and a false dialog result count as a cancel.
                if (dialogResult.HasValue == false || !dialogResult.Value)
                {
                    // Restore previous if dialog is cancelled.
                    CropMode = _cropModePrevious;
                    return;
                }

                width = CropRatioWidth;
                height = CropRatioHeight;

                // The ratio is added to the list first, so that when a matching change event comes
                // back, CropModeChanged finds it in CropModesList and selects it.
                _dispatcher.Invoke(() => TryAddRecentCustomRatio(width, height));

                // For example, a dialog confirmed with 7 and 5 becomes Ratio_W_H 7, 5, which later
                // matches the list entry on its mode and both sizes.
                cropMode = new CropModeItemDataModel(CropModeEnum.Ratio_W_H, width, height);
            }
            else if (cropMode.CropMode == CropModeEnum.Ratio_W_H)
            {
                // Value throws if a size is missing; every Ratio_W_H item created in this class is
                // given both sizes.
                width = cropMode.Width.Value;
                height = cropMode.Height.Value;
            }

            CropMode cropModeModel = new CropMode(cropMode, width, height);

            _model.CropModeChanging(cropModeModel);
            _hintExecutor.InstrumentChanged(FilterType.Crop);
        }

        private bool RotateCropCommandCanExecute()
        {
            return _isCropControlLoaded;
        }

        private void RotateCropCommandExecute()
        {
            _model.RotateCrop();
        }

        /// <summary>
        /// Runs on the UI thread for the crop engine's change event. A Ratio_W_H result is matched
        /// on its mode and both sizes, which tells different custom ratios apart; any other mode
        /// matches the first item with that mode. An unmatched Ratio_W_H result is added to the
        /// recent list, and an unmatched other mode leaves the selection unchanged.
        /// </summary>
        private void CropModeChanged(CropMode cropMode)
        {
            CropModeItemDataModel existingCropMode;

            if (cropMode.Mode == CropModeEnum.Ratio_W_H)
            {
                existingCropMode = CropModesList.FirstOrDefault(mode => mode.CropMode == cropMode.Mode && mode.Width == cropMode.CustomModeWidth && mode.Height == cropMode.CustomModeHeight);
            }
            else
            {
                existingCropMode = CropModesList.FirstOrDefault(mode => mode.CropMode == cropMode.Mode);
            }

            if (existingCropMode is not null)
            {
                CropMode = existingCropMode;
            }
            else if (cropMode.Mode == CropModeEnum.Ratio_W_H)
            {
                _dispatcher.Invoke(() => TryAddRecentCustomRatio(cropMode.CustomModeWidth, cropMode.CustomModeHeight));
            }

            // Records the selection after this change as the fallback for a cancelled custom
            // dialog, then notifies listeners.
            _cropModePrevious = CropMode;
            CropModeValueChanged?.Invoke();
        }

        /// <summary>
        /// Keeps the recent custom ratios as one block, newest first, starting at the first
        /// Ratio_W_H item. A ratio already in the list moves to the front instead of being
        /// duplicated: the index is taken before the removal, and removing a later item does not
        /// shift it. For example, with 1:2, 3:4, 5:6, 7:8 and 9:10 listed, adding 11:12 inserts it
        /// at the start of the block, making six, so 9:10 is removed. With no Ratio_W_H item yet,
        /// the ratio is appended after Custom at the end of the list.
        /// </summary>
        private void TryAddRecentCustomRatio(double width, double height)
        {
            var customRatio = new CropModeItemDataModel(CropModeEnum.Ratio_W_H, width, height);

            // Check if mode already exists.
            var existingCustomMode = CropModesList.FirstOrDefault(x => x.CropMode == CropModeEnum.Ratio_W_H && x.Width == width && x.Height == height);

            var recentModes = CropModesList.FirstOrDefault(x => x.CropMode == CropModeEnum.Ratio_W_H);

            if (recentModes is not null)
            {
                int index = CropModesList.IndexOf(recentModes);

                if (existingCustomMode is not null)
                {
                    // Update existing.
                    CropModesList.Remove(existingCustomMode);
                }

                CropModesList.Insert(index, customRatio);

                // Check total custom ratios.
                int totalCustoms = CropModesList.Count(x => x.CropMode == CropModeEnum.Ratio_W_H);
                if (totalCustoms > MaxRecentCustomRatios)
                {
                    // Remove last.
                    var last = CropModesList.Last(x => x.CropMode == CropModeEnum.Ratio_W_H);
                    CropModesList.Remove(last);
                }
            }
            else
            {
                // Add new item to list.
                CropModesList.Add(customRatio);
            }

            // Add to settings.
            CommonSettings.Instance.AddRecentCropRatio(customRatio.ToString(false));
        }

        /// <summary>
        /// Reads each stored ratio as two numbers split at ':'; for example, "16:10" gives 16 and
        /// 10. Double.Parse uses the current culture, and a malformed entry throws out of the
        /// constructor.
        /// </summary>
        private List<CropModeItemDataModel> GetRecentCropRatios()
        {
            var ratios = CommonSettings.Instance.GetRecentCropRatios();

            if (ratios.Count() > 0)
            {
                // Get custom ratio items.
                var recentRatios = new List<CropModeItemDataModel>();

                foreach (var ratio in ratios)
                {
                    var sizes = ratio.Split(':');
                    var width = Double.Parse(sizes[0]);
                    var height = Double.Parse(sizes[1]);
                    var customRatio = new CropModeItemDataModel(CropModeEnum.Ratio_W_H, width, height);
                    recentRatios.Add(customRatio);
                }

                return recentRatios;
            }

            return null;
        }
    }
}
