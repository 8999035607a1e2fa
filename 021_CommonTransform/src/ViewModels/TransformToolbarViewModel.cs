/*
 * View model behind the transform toolbar: it exposes bindable angle, size, ratio, lock and popup
 * state, and turns toolbar commands into calls on a shared TransformModel. Data flows both ways.
 * Setting Angle calls the model's SetAngle, and the model's AngleChanged and SizeChanged events
 * write back into Angle, Width and Height. Rotate and flip compute a new angle from the current
 * Angle, send it to the model, then toggle ImageOrientationTrigger as a change signal. Commands
 * are built lazily on first access, and Done is also registered with the common command mediator
 * so it can be triggered from outside this toolbar.
 */
using System;
using System.Windows;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.MVVM;
using Common.Transform.Models;
using Prism.Commands;

namespace Common.Transform.ViewModels
{
  public class TransformToolbarViewModel : ObservableItem
  {
    /// <summary>
    /// Shared model that receives every angle, flip, lock and reset request; events from it update
    /// this view model.
    /// </summary>
    private readonly TransformModel _model;

    private bool _isCropModePopupEnable;
    private bool _isAnglePopupEnable;
    private bool _isAngleChanging;
    private bool _isFocusedTrigger;
    private bool _isLockSize;


    private int _width;
    private int _height;

    private double _ratioWidth;
    private double _ratioHeight;

    private double _angle;

    /// <summary>
    /// Its true or false value means nothing by itself; each toggle only exists to raise a property
    /// change for the orientation signal.
    /// </summary>
    private bool _imageOrientationTrigger;

    private DelegateCommand _doneCommand;
    private DelegateCommand _cancelCommand;
    private DelegateCommand _resetCommand;
    private DelegateCommand _widthUpdatedCommand;
    private DelegateCommand _heightUpdatedCommand;
    private DelegateCommand _angleUpdateCommand;
    private DelegateCommand _angleChangingCommand;
    private DelegateCommand _lockModeCommand;

    private DelegateCommand _rotateCommand;
    private DelegateCommand _flipHorizontalCommand;
    private DelegateCommand _fipVerticalCommand;

    public bool IsAnglePopupEnable
    {
      get { return _isAnglePopupEnable; }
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
      get { return _isAngleChanging; }
      set
      {
        if (_isAngleChanging != value)
        {
          _isAngleChanging = value;
          RaisePropertyChanged(() => IsAngleChanging);
        }
      }
    }

    public bool IsCropModePopupEnable
    {
      get { return _isCropModePopupEnable; }
      set
      {
        if (_isCropModePopupEnable != value)
        {
          _isCropModePopupEnable = value;
          RaisePropertyChanged(() => IsCropModePopupEnable);
        }
      }
    }   

    public bool IsFocusedTrigger
    {
      get { return _isFocusedTrigger; }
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
    /// The inequality check stops OnAngleChanged from calling SetAngle again when the model reports
    /// the angle this property already holds.
    /// </summary>
    public double Angle
    {
      get { return _angle; }
      set
      {
        if (_angle != value)
        {
          _angle = value;
          RaisePropertyChanged(() => Angle);
          _model.SetAngle(value);
        }
      }
    }   

    public int Width
    {
      get { return _width; }
      set
      {
        if (_width != value)
        {
          _width = value;
          RaisePropertyChanged(() => Width);
        }
      }
    }

    public int Height
    {
      get { return _height; }
      set
      {
        if (_height != value)
        {
          _height = value;
          RaisePropertyChanged(() => Height);
        }
      }
    }

    public double RatioWidth
    {
      get { return _ratioWidth; }
      set
      {
        if (_ratioWidth != value)
        {
          _ratioWidth = value;
          RaisePropertyChanged(() => RatioWidth);
        }
      }
    }

    public double RatioHeight
    {
      get { return _ratioHeight; }
      set
      {
        if (_ratioHeight != value)
        {
          _ratioHeight = value;
          RaisePropertyChanged(() => RatioHeight);
        }
      }
    }

    public bool IsLock
    {
      get { return _isLockSize; }
      set
      {
        if (_isLockSize != value)
        {
          _isLockSize = value;
          RaisePropertyChanged(() => IsLock);
        }
      }
    }

    public bool ImageOrientationTrigger
    {
      get { return _imageOrientationTrigger; }
      // Unlike the other setters there is no equality check, so every assignment raises
      // PropertyChanged even when the value is unchanged.
      set
      {
        _imageOrientationTrigger = value;
        RaisePropertyChanged(() => ImageOrientationTrigger);
      }
    }

    public DelegateCommand AngleChangingCommand
    {
      get { return _angleChangingCommand ?? (_angleChangingCommand = new DelegateCommand(AngleChangingCommandExecute)); }
    }

    public DelegateCommand LockModeCommand
    {
      get { return _lockModeCommand ?? (_lockModeCommand = new DelegateCommand(LockModeCommandExecute)); }
    }

    public DelegateCommand AngleUpdatedCommand
    {
      get
      {
        return _angleUpdateCommand ?? (_angleUpdateCommand = new DelegateCommand(AngleUpdatedCommandExecute));
      }
    }

    public DelegateCommand WidthUpdatedCommand
    {
      get { return _widthUpdatedCommand ?? (_widthUpdatedCommand = new DelegateCommand(WidthUpdatedCommandExecute)); }
    }

    public DelegateCommand HeightUpdatedCommand
    {
      get
      {
        return _heightUpdatedCommand ?? (_heightUpdatedCommand = new DelegateCommand(HeightUpdatedCommandExecute));
      }
    }

    public DelegateCommand DoneCommand
    {
      get { return _doneCommand ?? (_doneCommand = new DelegateCommand(DoneCommandExecute)); }
    }

    public DelegateCommand CancelCommand
    {
      get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelCommandExecute)); }
    }

    public DelegateCommand ResetCommand
    {
      get { return _resetCommand ?? (_resetCommand = new DelegateCommand(ResetCommandExecute)); }
    }

    public DelegateCommand RotateCommand
    {
      get { return _rotateCommand ?? (_rotateCommand = new DelegateCommand(RotateCommandExecute)); }
    }

    public DelegateCommand FlipHorizontalCommand
    {
      get { return _flipHorizontalCommand ?? (_flipHorizontalCommand = new DelegateCommand(FlipHorizontalCommandExecute)); }
    }

    public DelegateCommand FlipVerticalCommand
    {
      get { return _fipVerticalCommand ?? (_fipVerticalCommand = new DelegateCommand(FlipVerticalCommandExecute)); }
    }

    public void AngleUpdatedCommandExecute()
    {
      // The trigger is toggled before the angle is pushed, so listeners are signalled first and
      // the model gets the bound Angle afterwards.
      ImageOrientationTrigger = !ImageOrientationTrigger;

      _model.SetAngle(Angle);

    }

    public void HeightUpdatedCommandExecute()
    {
    }

    public void WidthUpdatedCommandExecute()
    {
    }

    /// <summary>
    /// The model must not be null, since Init subscribes to its events right away.
    /// </summary>
    public TransformToolbarViewModel(TransformModel model)
    {
      _model = model;

      Init();
    }

    private void Init()
    {
      // Subscriptions come first so that size and angle reports from the model reach Width, Height
      // and Angle from now on.
      _model.AngleChanged += OnAngleChanged;
      _model.SizeChanged += OnSizeChanged;
      // Starts both ratio parts at 1, a 1:1 proportion.
      RatioWidth = 1;
      RatioHeight = 1;

      // Hooks the mediator's TransformDone action to this instance's Done handler, so triggering
      // it from elsewhere navigates home just like DoneCommand.
      CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ModesCommands.TransformDone.ActionExecute = DoneCommandExecute;




    }
    
    private void CancelCommandExecute()
    {      
    }

    private async void ResetCommandExecute()
    {      
      // Awaits the model's reset; any new angle or size then arrives through the model events
      // rather than being set here.
      await _model.ResetTransform();
    }

    private void AngleChangingCommandExecute()
    {
    }

    private void LockModeCommandExecute()
    {
      // Sends the current IsLock value, so the binding must update IsLock before this command
      // runs.
      _model.SetLockCropSize(IsLock);
    }

    private void RotateCommandExecute()
    {
      // Turns a quarter step from the current angle without setting Angle here, e.g. Angle 30
      // sends -60; Angle changes only when the model raises AngleChanged.
      _model.SetAngle(Angle - 90);
      ImageOrientationTrigger = !ImageOrientationTrigger;
    }

    private void FlipHorizontalCommandExecute()
    {
      _model.SetHorizontalFlip();
      // A mirror reverses the rotation direction, so after the horizontal flip the angle is
      // negated, e.g. 30 becomes -30.
      _model.SetAngle(-Angle);
      ImageOrientationTrigger = !ImageOrientationTrigger;
    }

    private void FlipVerticalCommandExecute()
    {
      _model.SetVerticalFlip();
      // The vertical flip negates the angle the same way as the horizontal one.
      _model.SetAngle(-Angle);
      ImageOrientationTrigger = !ImageOrientationTrigger;
    }

    private void PopupClosed()
    {
      IsCropModePopupEnable = false;
      IsAnglePopupEnable = false;
    }

    private void OnAngleChanged(double angle)
    {
      Angle = angle;
    }

    private void OnSizeChanged(Size size)
    {
      // Math.Round rounds midpoints to even by default, so a width of 100.5 becomes 100 and 101.5
      // becomes 102.
      Width = (int)Math.Round(size.Width);
      Height = (int)Math.Round(size.Height);
    }

    private void DoneCommandExecute()
    {
      // Leaves the transform module by navigating to the Home view.
      NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Home);
    }
  }
}
