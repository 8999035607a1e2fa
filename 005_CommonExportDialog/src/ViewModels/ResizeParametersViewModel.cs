/*
 * Keeps the target export size in step with the chosen resize mode. The width and height
 * constructor records the original size and its aspect ratio. The parameterless constructor, used
 * for multi export, leaves the ratio at zero, so width and height are then entered independently.
 * SetResize picks the mode, toggles which inputs are visible and seeds the width, height or edge
 * size from the original size. The setters then derive the other dimension from the ratio, cap
 * edges at MaxEdgeSize and call SizeChanged so the dialog can recheck CanExport.
 */
using Common.Infrastructure.DataModels.Export.Enums;
using Common.MVVM;
using System;
using System.Windows;

namespace Common.ExportDialog.ViewModels
{
  public class ResizeParametersViewModel : ObservableItem
  {
    #region Constants

    /// <summary>
    /// Largest width or height that CanExport accepts. Both size calculations also clamp the
    /// derived dimension to this value.
    /// </summary>
    private const int MaxEdgeSize = 15000;

    #endregion // Constants

    #region Fields

    private ResizeTypes _resizeType;

    private int _widthOriginal;
    private int _heightOriginal;

    private int _width;
    private int _height;
    private int _edgeSize;

    private bool _isEdgeSizeVisible;
    private bool _isWidthVisible;
    private bool _isHeightVisible;
    private bool _isMultiplyVisible;
    private bool _isSizeFixed;

    /// <summary>
    /// Original width divided by height, set only in the sized constructor. Example: 4000 by 3000
    /// gives about 1.333. It is zero in multi export, which turns off proportional resizing.
    /// </summary>
    private readonly float _ratio;

    /// <summary>
    /// Invoked after any width or height change made through the setters or CalculateImageSize. The
    /// export dialog view model hooks it to refresh the export command's enabled state.
    /// </summary>
    internal Action SizeChanged;

    #endregion // Fields

    public ResizeParametersViewModel()
    {
      IsMultiExport = true;
    }

    /// <summary>
    /// Stores the original size for the ActualSize, edge and Dimensions modes. No resize mode is
    /// applied until SetResize is called.
    /// </summary>
    public ResizeParametersViewModel(int width, int height)
    {
      IsMultiExport = false;
      _widthOriginal = width;
      _heightOriginal = height;
      _width = width;
      _height = height;
      _ratio = (float)width / height;
    }

    public bool IsMultiExport { get; }

    #region EdgeSize

    /// <summary> edge size value given by user. </summary>
    public int EdgeSize
    {
      get => _edgeSize;
      set
      {
        // Zero or negative values are stored but not passed to the size calculation, so the last
        // valid size is kept.
        _edgeSize = value;

        if (value > 0)
        {
          CalculateImageSize();
        }

        RaisePropertyChanged(() => EdgeSize);
      }
    }

    #endregion // EdgeSize

    #region Width

    /// <summary> Image width in pixels. </summary>
    public int Width
    {
      get => _width;
      set
      {
        // Non-positive input and the current value are ignored, so no events fire for them. With a
        // ratio, the height follows: on a 4000 by 3000 original, a width of 2000 gives a height of
        // 1500.
        if (value > 0 && _width != value)
        {
          if (_ratio > 0)
          {
            Size newSize = CalculateSizeByWidth(value);
            _width = Convert.ToInt32(newSize.Width);
            _height = Convert.ToInt32(newSize.Height);
          }
          else
          {
            _width = value;
          }

          RaisePropertyChanged(() => Width);
          RaisePropertyChanged(() => Height);

          SizeChanged?.Invoke();
        }
      }
    }

    #endregion // Width

    #region Height

    /// <summary> Image height in pixels. </summary>
    public int Height
    {
      get => _height;
      set
      {
        if (value > 0 && _height != value)
        {
          // Mirrors Width but is driven by height, so at ratio 1.333 a height of 1500 gives a
          // width of 2000. The requested height itself changes if the derived width reaches the
          // cap.
          if (_ratio > 0 )
          {
            Size newSize = CalculateSizeByHeight(value);
            _width = Convert.ToInt32(newSize.Width);
            _height = Convert.ToInt32(newSize.Height);
          }
          else
          {
            _height = value;
          }
          
          RaisePropertyChanged(() => Width);
          RaisePropertyChanged(() => Height);

          SizeChanged?.Invoke();
        }
      }
    }

    #endregion // Height

    #region IsSizeFixed

    /// <summary> Is image size fixed and can not be changed by user. </summary>
    public bool IsSizeFixed
    {
      get => _isSizeFixed;
      set
      {
        if (_isSizeFixed != value)
        {
          _isSizeFixed = value;
          RaisePropertyChanged(() => IsSizeFixed);
        }
      }
    }

    #endregion // IsSizeFixed

    #region IsMultiplyVisible

    /// <summary> Is multiply string visibility property. </summary>
    public bool IsMultiplyVisible
    {
      get => _isMultiplyVisible;
      set
      {
        if (_isMultiplyVisible != value)
        {
          _isMultiplyVisible = value;
          RaisePropertyChanged(() => IsMultiplyVisible);
        }
      }
    }

    #endregion // IsMultiplyLabelVisible

    #region IsWidthVisible

    /// <summary> Is width visibility property. </summary>
    public bool IsWidthVisible
    {
      get => _isWidthVisible;
      set
      {
        if (_isWidthVisible != value)
        {
          _isWidthVisible = value;
          RaisePropertyChanged(() => IsWidthVisible);
        }
      }
    }

    #endregion // IsWidthVisible

    #region IsHeightVisible

    /// <summary> Is height visibility property. </summary>
    public bool IsHeightVisible
    {
      get => _isHeightVisible;
      set
      {
        if (_isHeightVisible != value)
        {
          _isHeightVisible = value;
          RaisePropertyChanged(() => IsHeightVisible);
        }
      }
    }

    #endregion // IsHeightVisible

    #region IsEdgeSizeVisible

    /// <summary> Is edge size visibility property. </summary>
    public bool IsEdgeSizeVisible
    {
      get => _isEdgeSizeVisible;
      set
      {
        if (_isEdgeSizeVisible != value)
        {
          _isEdgeSizeVisible = value;
          RaisePropertyChanged(() => IsEdgeSizeVisible);
        }
      }
    }

    #endregion // IsEdgeSizeVisible

    #region Methods

    public void SetResize(ResizeTypes resizeType)
    {
      _resizeType = resizeType;

      switch (_resizeType)
      {
        case ResizeTypes.ActualSize:
          SetActualSize();
          break;
        case ResizeTypes.LongEdge:
          SetLongEdge();
          break;
        case ResizeTypes.ShortEdge:
          SetShortEdge();
          break;
        case ResizeTypes.Dimensions:
          SetDimensions();
          break;
      }
    }

    public bool CanExport()
    {
      // Both dimensions must be at most MaxEdgeSize. In multi export there is no ratio, so typed
      // values are not clamped, and this check is what keeps the export command disabled for them.
      return Width <= MaxEdgeSize && !(Height > MaxEdgeSize);
    }

    #endregion // Methods

    #region Helpers

    /// <summary> Sets the values when resize type is None. </summary>
    private void SetActualSize()
    {
      IsSizeFixed = true;
      // The inputs are shown only for a single image. In multi export the original size is zero,
      // and the Width and Height setters ignore zero, so the current values stay.
      IsMultiplyVisible = !IsMultiExport;
      IsWidthVisible = !IsMultiExport;
      IsHeightVisible = !IsMultiExport;
      IsEdgeSizeVisible = false;

      // Width keeps the ratio and already sets the matching height. The Height assignment that
      // follows then changes nothing unless rounding differs.
      Width = _widthOriginal;
      Height = _heightOriginal;
    }

    /// <summary> Sets the values when resize type is long edge. </summary>
    private void SetLongEdge()
    {
      IsSizeFixed = false;
      IsMultiplyVisible = false;
      IsHeightVisible = false;
      IsWidthVisible = false;
      IsEdgeSizeVisible = true;

      // Seeding the edge with the longer side reproduces the original size, so 4000 by 3000 gives
      // 4000. In multi export the value is zero, which EdgeSize stores without recalculating.
      EdgeSize = (_widthOriginal > _heightOriginal) ? _widthOriginal : _heightOriginal;
    }

    /// <summary> Sets the values when resize type is short edge. </summary>
    private void SetShortEdge()
    {
      IsSizeFixed = false;
      IsMultiplyVisible = false;
      IsHeightVisible = false;
      IsWidthVisible = false;
      IsEdgeSizeVisible = true;

      // Seeding the edge with the shorter side reproduces the original size, so 4000 by 3000 gives
      // 3000.
      EdgeSize = (_widthOriginal < _heightOriginal) ? _widthOriginal : _heightOriginal;
    }

    /// <summary> Sets the values when resize type is dimension. </summary>
    private void SetDimensions()
    {
      IsSizeFixed = false;
      IsMultiplyVisible = true;
      IsWidthVisible = true;
      IsHeightVisible = true;
      IsEdgeSizeVisible = false;

      Width = _widthOriginal;
      Height = _heightOriginal;
    }

    /// <summary> Calculates actual image size. </summary>
    private void CalculateImageSize()
    {
      // Without a ratio the other side cannot be derived, so only the edge value is kept.
      if (_ratio == 0)
      {
        return;
      }

      bool isLand = _widthOriginal > _heightOriginal;
      Size newSize;
      // The edge sets the width when it is the long side of a landscape image in LongEdge mode, or
      // the short side of a portrait or square image in ShortEdge mode. Otherwise it sets the
      // height. Example: 4000 by 3000 in LongEdge with an edge of 2000 gives 2000 by 1500.
      if ((_resizeType == ResizeTypes.LongEdge & isLand) || (_resizeType == ResizeTypes.ShortEdge && !isLand))
      {
        newSize = CalculateSizeByWidth(_edgeSize);
      }
      else
      {
        newSize = CalculateSizeByHeight(_edgeSize);
      }

      _width = Convert.ToInt32(newSize.Width);
      _height = Convert.ToInt32(newSize.Height);

      RaisePropertyChanged(() => Width);
      RaisePropertyChanged(() => Height);

      SizeChanged?.Invoke();
    }

    private Size CalculateSizeByHeight(int height)
    {
      // The width follows the ratio but is capped at MaxEdgeSize, and a capped width makes the
      // height be recomputed from the cap to keep the proportion. Example: ratio 2 and height
      // 10000 give width 15000 and height 7500.
      int newWidth = Math.Min(Convert.ToInt32(height * _ratio), MaxEdgeSize);
      int newHeight = (newWidth == MaxEdgeSize) ? Convert.ToInt32(newWidth / _ratio) : height;

      return new Size(newWidth, newHeight);
    }

    private Size CalculateSizeByWidth(int width)
    {
      // Works like the height case with the roles swapped. Example: ratio 0.5 and width 10000 give
      // a raw height of 20000, which is capped to 15000, so the width becomes 7500.
      int newHeight = Math.Min(Convert.ToInt32(width / _ratio), MaxEdgeSize);
      int newWidth = (newHeight == MaxEdgeSize) ? Convert.ToInt32(newHeight * _ratio) : width;

      return new Size(newWidth, newHeight);
    }

    #endregion // Helpers
  }
}
