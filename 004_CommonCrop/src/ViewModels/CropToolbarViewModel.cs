/*
 * Binds the crop toolbar's angle, size, ratio and mode controls to a CropToolbarModel that this
 * view model creates itself. Edits made on the toolbar go to the model through the command methods
 * and SetCropMode. Changes coming back arrive through the delegates assigned to the model in Init,
 * and those delegates set the bound properties. Init also points the shared command mediator's
 * crop done, crop rotate and reset actions at this instance. The CropMode setter and
 * CropModeCommandExecute share _isCropModeAutoChange so that a mode set from code is not sent
 * again as a user choice.
 */
using Common.Crop.Models;
using Common.Crop.Views;
using Common.MVVM;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Common.Crop.ViewModels
{
    /// <summary>
    /// Model & View presentation for Crop Toolbar
    /// </summary>
    internal class CropToolbarViewModel : ObservableItem
    {
        #region Fields

        /// <summary>
        /// Created in Init. Every command goes to it, and its delegate fields call back into the
        /// private handlers at the end of this class.
        /// </summary>
        private CropToolbarModel _model;

        /// <summary>
        /// True only while the CropMode setter raises PropertyChanged. A CropModeCommand executed
        /// during that notification is therefore dropped by CropModeCommandExecute and never
        /// reaches the model.
        /// </summary>
        private bool _isCropModeAutoChange = false;

        private bool _isCropEnable;
        private bool _isCropModePopupEnable;
        private bool _isAnglePopupEnable;

        private bool _isAngleChanging;
        private bool _isFocusedTrigger;

        private bool _isLockCropSize;

        private int _cropWidth;
        private int _cropHeight;

        private double _cropRatioWidth;
        private double _cropRatioHeight;
        private double _angle;

        private bool _isGoldenRatio;

        /// <summary>
        /// The crop modes list.
        /// </summary>
        private List<CropModeEnum> cropModesList;

        private CropModeEnum _cropMode;
        /// <summary>
        /// The last mode set in Init or confirmed by the model through CropModeChanged. A cancelled
        /// custom aspect dialog puts CropMode back to this value.
        /// </summary>
        private CropModeEnum _cropModePrevious;
        private DelegateCommand _cropCommand;
        private DelegateCommand _cancelCropCommand;
        private DelegateCommand _resetCropCommand;
        private DelegateCommand<CropModeEnum?> _cropModeCommand;
        private DelegateCommand _cropWidthUpdatedCommand;
        private DelegateCommand _cropHeightUpdatedCommand;
        private DelegateCommand _angleUpdateCommand;
        private DelegateCommand _angleChangingCommand;
        private DelegateCommand _lockCropModeCommand;
        private DelegateCommand<bool?> _angleManipulationCommand;

        #endregion

        #region Properties

        public bool IsAnglePopupEnable
        {
            get => _isAnglePopupEnable;
            set
            {
                if (_isAnglePopupEnable != value)
                {
                    _isAnglePopupEnable = value;
                    RaisePropertyChanged(() => IsAnglePopupEnable);
                }
            }
        }

        public bool IsAngleChanging
        {
            get => _isAngleChanging;
            set
            {
                if (_isAngleChanging != value)
                {
                    _isAngleChanging = value;
                    RaisePropertyChanged(() => IsAngleChanging);
                }
            }
        }

        /// <summary>
        /// Gets or sets the flag whether is open CropModePopup.
        /// </summary> 
        public bool IsCropModePopupEnable
        {
            get => _isCropModePopupEnable;
            set
            {
                if (_isCropModePopupEnable != value)
                {
                    _isCropModePopupEnable = value;
                    RaisePropertyChanged(() => IsCropModePopupEnable);
                }
            }
        }

        /// <summary>
        /// Gets or sets the flag whether is manipulation is complete.
        /// </summary> 
        public bool IsFocusedTrigger
        {
            get => _isFocusedTrigger;
            set
            {
                if (_isFocusedTrigger != value)
                {
                    _isFocusedTrigger = value;
                    RaisePropertyChanged(() => IsFocusedTrigger);
                }
            }
        }

        /// <summary>
        /// Gets or sets the image rotation angle for Crop operation. 
        /// </summary>
        public double Angle
        {
            get => _angle;
            set
            {
                if (_angle != value)
                {
                    _angle = value;
                    RaisePropertyChanged(() => Angle);
                }
            }
        }

        /// <summary>
        /// RotateAngle clamps to this range on both ends. For example, Angle 40 with a delta of 10
        /// gives 50, which is stored as 45.
        /// </summary>
        public double MinAngle => -45.0;

        public double MaxAngle => 45.0;

        /// <summary>
        /// Gets or sets Crop width in image pixels.
        /// </summary>
        public int CropWidth
        {
            get => _cropWidth;
            set
            {
                if (_cropWidth != value)
                {
                    _cropWidth = value;
                    RaisePropertyChanged(() => CropWidth);
                }
            }
        }

        /// <summary>
        /// Gets or sets Crop height in image pixels. 
        /// </summary>
        public int CropHeight
        {
            get => _cropHeight;
            set
            {
                if (_cropHeight != value)
                {
                    _cropHeight = value;
                    RaisePropertyChanged(() => CropHeight);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Crop width ratio part. Used with CropCustomAspect mode.
        /// </summary>
        public double CropRatioWidth
        {
            get => _cropRatioWidth;
            set
            {
                if (_cropRatioWidth != value)
                {
                    _cropRatioWidth = value;
                    RaisePropertyChanged(() => CropRatioWidth);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Crop height ratio part. Used with CropCustomAspect mode. 
        /// </summary>
        public double CropRatioHeight
        {
            get => _cropRatioHeight;
            set
            {
                if (_cropRatioHeight != value)
                {
                    _cropRatioHeight = value;
                    RaisePropertyChanged(() => CropRatioHeight);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Crop ratio mode.
        /// </summary>
        public CropModeEnum CropMode
        {
            get => _cropMode;
            set
            {
                if (_cropMode != value)
                {
                    _cropMode = value;
                    // The flag brackets only the notification. It is cleared before IsLockCropSize
                    // is updated, so later commands are handled normally.
                    _isCropModeAutoChange = true;
                    RaisePropertyChanged(() => CropMode);
                    _isCropModeAutoChange = false;
                    // Every mode except Free locks the size. LockCropModeCommandExecute reads this
                    // flag to choose which way to toggle.
                    IsLockCropSize = CropMode != CropModeEnum.Free;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Crop size is locked.
        /// </summary>
        public bool IsLockCropSize
        {
            get => _isLockCropSize;
            set
            {
                if (_isLockCropSize != value)
                {
                    _isLockCropSize = value;
                    RaisePropertyChanged(() => IsLockCropSize);
                }
            }
        }

        /// <summary>
        /// Gets or sets the flag whether Crop operation is enabled or disabled.
        /// </summary>
        public bool IsCropEnable
        {
            get => _isCropEnable;
            set
            {
                if (_isCropEnable != value)
                {
                    _isCropEnable = value;
                    RaisePropertyChanged(() => IsCropEnable);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is Golden Ratio].
        /// </summary>
        /// <value>
        ///  <c>true</c> if [is Golden Ratio]; otherwise, <c>false</c>
        ///  </value>
        public bool IsGoldenRatio
        {
            get => _isGoldenRatio;
            set
            {
                if (_isGoldenRatio != value)
                {
                    _isGoldenRatio = value;
                    RaisePropertyChanged(() => IsGoldenRatio);
                    // Reached only when the value really changes. When the model echoes the same
                    // value back through CropIsGoldenRatioChanged, nothing is sent to it again.
                    _model.CropIsGoldenRatioChanging(IsGoldenRatio);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ListBox Crop modes.
        /// </summary>
        public List<CropModeEnum> CropModesList
        {
            // The field has no underscore, unlike the other backing fields; the setter raises
            // PropertyChanged only when a different list instance is assigned.
            get => cropModesList;
            set
            {
                if (cropModesList != value)
                {
                    cropModesList = value;
                    RaisePropertyChanged(() => CropModesList);
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on first read and then reused, so bindings that read the
        /// property twice get the same instance.
        /// </summary>
        public DelegateCommand<CropModeEnum?> CropModeCommand => _cropModeCommand ?? (_cropModeCommand = new DelegateCommand<CropModeEnum?>(CropModeCommandExecute));

        public DelegateCommand AngleChangingCommand => _angleChangingCommand ?? (_angleChangingCommand = new DelegateCommand(AngleChangingCommandExecute));

        public DelegateCommand LockCropModeCommand => _lockCropModeCommand ?? (_lockCropModeCommand = new DelegateCommand(LockCropModeCommandExecute));

        public DelegateCommand AngleUpdatedCommand => _angleUpdateCommand ?? (_angleUpdateCommand = new DelegateCommand(AngleUpdatedCommandExecute));

        public DelegateCommand CropWidthUpdatedCommand => _cropWidthUpdatedCommand ?? (_cropWidthUpdatedCommand = new DelegateCommand(CropWidthUpdatedCommandExecute));

        public DelegateCommand CropHeightUpdatedCommand => _cropHeightUpdatedCommand ?? (_cropHeightUpdatedCommand = new DelegateCommand(CropHeightUpdatedCommandExecute));

        public DelegateCommand CropCommand => _cropCommand ?? (_cropCommand = new DelegateCommand(CropCommandExecute));

        public DelegateCommand CancelCropCommand => _cancelCropCommand ?? (_cancelCropCommand = new DelegateCommand(CancelCropCommandExecute));

        public DelegateCommand ResetCropCommand => _resetCropCommand ?? (_resetCropCommand = new DelegateCommand(ResetCropCommandExecute));

        public DelegateCommand<bool?> AngleManipulationCommand => _angleManipulationCommand ?? (_angleManipulationCommand = new DelegateCommand<bool?>(AngleManipulationCommandExecute));

        #endregion

        #region Commands methods

        /// <summary>
        /// Sends the bound Angle as it is; the value is not clamped here. RotateAngle clamps before
        /// it calls this.
        /// </summary>
        public void AngleUpdatedCommandExecute() => _model.AngleChanging(Angle);

        public void CropHeightUpdatedCommandExecute() => _model.CropHeightChanging(CropHeight);

        public void CropWidthUpdatedCommandExecute() => _model.CropWidthChanging(CropWidth);
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CropToolbarViewModel"/> class.
        /// </summary>
        public CropToolbarViewModel()
        {
            Init();
        }

        private void Init()
        {
            IsCropEnable = true;

            _model = new CropToolbarModel();

            _model.AngleChanged = AngleChanged;
            _model.CropModeChanged = CropModeChanged;
            _model.CropWidthChanged = CropWidthChanged;
            _model.CropHeightChanged = CropHeightChanged;
            _model.CropEnabledChanged = CropEnabledChanged;
            _model.PopupClosed = PopupClosed;
            _model.CropIsGoldenRatioChanged = CropIsGoldenRatioChanged;

            // A 1:1 ratio is what the custom aspect dialog shows the first time it opens, because
            // the dialog edits these two properties directly.
            CropRatioWidth = 1.0;
            CropRatioHeight = 1.0;

            // This runs before CropModesList is filled. Through the setter it also sets
            // IsLockCropSize to true, because ImageRatio is not Free.
            CropMode = CropModeEnum.ImageRatio;

            // Must follow the CropMode assignment, so that cancelling the first custom aspect
            // dialog returns to ImageRatio.
            _cropModePrevious = CropMode;

            CropModesList = new List<CropModeEnum>
            {
                CropModeEnum.Free,
                CropModeEnum.ImageRatio,
                CropModeEnum.Square,
                CropModeEnum.Ratio1_67,
                CropModeEnum.Ratio1_85,
                CropModeEnum.Ratio2_35,
                CropModeEnum.Ratio2_39,
                CropModeEnum.Ratio1_2,
                CropModeEnum.Ratio2_3,
                CropModeEnum.Ratio3_4,
                CropModeEnum.Ratio4_5,
                CropModeEnum.Ratio8_10,
                CropModeEnum.Ratio5_7,
                CropModeEnum.Ratio16_20,
                CropModeEnum.Ratio4_6,
                CropModeEnum.Ratio5_2,
                CropModeEnum.Ratio10_13,
                CropModeEnum.Ratio15_10,
                CropModeEnum.Ratio4_3,
                CropModeEnum.Ratio3_2,
                CropModeEnum.CustomApect
            };

            // These actions are assigned on the shared mediator, so whichever toolbar view model
            // was constructed last receives them.
            var eventContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            // Done and cancel both only navigate back to the main retouch view; neither of them
            // calls the model.
            eventContainer.ModesCommands.CropDone.ActionExecute = CropCommandExecute;
            eventContainer.ModesCommands.CropRotate.ActionExecute = RotateAngle;
            eventContainer.ModesCommands.ResetCropControl.ActionExecute = ResetCropCommandExecute;
        }

        private void RotateAngle(double delta)
        {
            // The delta is added to the current angle, and the result is clamped to
            // MinAngle..MaxAngle before it is stored and sent to the model. For example, -44 plus
            // -3 becomes -45.
            var angle = Angle + delta;
            angle = Math.Min(angle, MaxAngle);
            angle = Math.Max(angle, MinAngle);
            Angle = angle;
            AngleUpdatedCommandExecute();
        }

        private void CropCommandExecute()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.RetouchMain);
        }

        private void CancelCropCommandExecute()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.RetouchMain);
        }

        private void ResetCropCommandExecute()
        {
            _model.CropReset();
        }

        void AngleManipulationCommandExecute(bool? isManipulate)
        {
            // A null from the binding is ignored, so the model only hears true or false.
            if (isManipulate.HasValue)
            {
                _model.CropAngleManipulationChanged(isManipulate.Value);
            }
        }

        private void AngleChangingCommandExecute()
        {
            // Forwards the flag the view has bound into IsAngleChanging; the command has no
            // parameter of its own.
            _model.IsAngleChanging(_isAngleChanging);
        }

        private void LockCropModeCommandExecute()
        {
            // When the size is locked, this switches to Free. When it is unlocked, it switches to
            // CustomApect silently, which means no dialog opens and the ratio is sent as NaN by
            // NaN.
            var mode = IsLockCropSize ? CropModeEnum.Free : CropModeEnum.CustomApect;
            SetCropMode(mode);
        }

        private void CropModeCommandExecute(CropModeEnum? cropMode)
        {
            // A mode change raised by the CropMode setter itself is not a user choice, so it must
            // not be sent to the model again.
            if (_isCropModeAutoChange)
                return;

            if (!cropMode.HasValue)
                return;

            // A choice from the list is not silent, so picking CustomApect opens the ratio dialog.
            SetCropMode(cropMode.Value, false);
        }

        private void SetCropMode(CropModeEnum cropMode, bool isSilent = true)
        {
            // Choosing the current mode again does nothing. CustomApect is the exception: choosing
            // it again reopens the dialog so a new ratio can be entered.
            if (cropMode == CropMode && cropMode != CropModeEnum.CustomApect)
                return;

            // NaN stays the ratio for every mode except a confirmed custom aspect, including the
            // silent CustomApect switch made by the lock toggle.
            double ratioWidth = double.NaN;
            double ratioHeight = double.NaN;

            if (cropMode == CropModeEnum.CustomApect && !isSilent)
            {
                // The dialog uses this view model as its DataContext and writes CropRatioWidth and
                // CropRatioHeight directly. It is modal over the main window.
                var customAspectView = new CropCustomAspectView
                {
                    DataContext = this,
                    Owner = System.Windows.Application.Current.MainWindow
                };

                var res = customAspectView.ShowDialog();
                // A closed or cancelled dialog sends nothing to the model and puts the bound mode
                // back to the last confirmed one.
                if (!res.HasValue || res == false)
                {
                    CropMode = _cropModePrevious;
                    return;
                }
                ratioWidth = CropRatioWidth;
                ratioHeight = CropRatioHeight;
            }

            var newCropMode = new CropMode(cropMode, ratioWidth, ratioHeight);
            // This does not set CropMode. The bound property follows only when the model calls
            // CropModeChanged back.
            _model.CropModeChanging(newCropMode);
        }

        void PopupClosed()
        {
            IsCropModePopupEnable = false;
            IsAnglePopupEnable = false;
        }

        void CropEnabledChanged(bool isEnable)
        {
            IsCropEnable = isEnable;
        }

        void CropModeChanged(CropMode cropMode)
        {
            CropMode = cropMode.Mode;
            // The mode confirmed by the model becomes the one that a cancelled dialog returns to.
            _cropModePrevious = CropMode;
        }

        void AngleChanged(double angle)
        {
            Angle = angle;
        }

        void CropWidthChanged(int width)
        {
            CropWidth = width;
        }

        void CropHeightChanged(int height)
        {
            CropHeight = height;
        }

        void CropIsGoldenRatioChanged(bool isGoldenRatio)
        {
            IsGoldenRatio = isGoldenRatio;
        }
    }

}
