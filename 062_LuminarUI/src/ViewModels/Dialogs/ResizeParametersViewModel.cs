/*
 * Keeps an output width and height in the original image's aspect ratio, capped at 15000 pixels
 * for the derived side, and sets which size inputs are shown for each resize type. The ratio is
 * fixed at construction from the original size. When it is positive, the Width, Height and
 * EdgeSize setters recompute both sides through CalculateSizeByWidth or CalculateSizeByHeight,
 * raise changes for both and invoke SizeChanged. SetResize records the resize type that the
 * EdgeSize recalculation depends on, so it has to be called before EdgeSize is set.
 */
using System;
using System.Windows;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.MVVM;

namespace Luminar.UI.ViewModels.Dialogs;

public class ResizeParametersViewModel : ObservableItem
{
    private const int MaxEdgeSize = 15000;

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
    /// Original width divided by original height, so 6000x4000 gives 1.5. Because it never changes,
    /// every later resize keeps the original proportions.
    /// </summary>
    private readonly float _ratio;

    public ResizeParametersViewModel(int width, int height, bool isMultiExport)
    {
        IsMultiExport = isMultiExport;
        _widthOriginal = width;
        _heightOriginal = height;
        _width = width;
        _height = height;
        _ratio = (float)width / height;
    }

    public bool IsMultiExport { get; }

    public int EdgeSize
    {
        get => _edgeSize;
        set
        {
            // Stored and recalculated even when unchanged; CalculateImageSize raises the Width and
            // Height changes.
            _edgeSize = value;
            CalculateImageSize();
            RaisePropertyChanged(nameof(EdgeSize));
        }
    }

    public int Width
    {
        get => _width;
        set
        {
            // Values of 0 or less, and values equal to the current width, are ignored and raise
            // nothing.
            if (value > 0 && _width != value)
            {
                if (_ratio > 0)
                {
                    // With a ratio, the height follows; at 1.5, Width 3000 gives 3000x2000. Only
                    // the derived side is capped, so Width 20000 at 1.5 gives 20000x13333, and
                    // CanExport then returns false.
                    Size size = CalculateSizeByWidth(value);
                    _width = Convert.ToInt32(size.Width);
                    _height = Convert.ToInt32(size.Height);
                }
                else
                {
                    // Without a positive ratio, for example when the original width is 0, only
                    // this side changes.
                    _width = value;
                }

                RaisePropertyChanged(nameof(Width));
                RaisePropertyChanged(nameof(Height));
                SizeChanged?.Invoke();
            }
        }
    }

    public int Height
    {
        get => _height;
        set
        {
            if (value > 0 && _height != value)
            {
                if (_ratio > 0)
                {
                    // Mirrors Width: at ratio 1.5, Height 2000 gives 3000x2000.
                    Size size = CalculateSizeByHeight(value);
                    _width = Convert.ToInt32(size.Width);
                    _height = Convert.ToInt32(size.Height);
                }
                else
                {
                    _height = value;
                }

                RaisePropertyChanged(nameof(Width));
                RaisePropertyChanged(nameof(Height));
                SizeChanged?.Invoke();
            }
        }
    }

    public bool IsSizeFixed
    {
        get => _isSizeFixed;
        set => SetProperty(ref _isSizeFixed, value);
    }

    public bool IsMultiplyVisible
    {
        get => _isMultiplyVisible;
        set => SetProperty(ref _isMultiplyVisible, value);
    }

    public bool IsWidthVisible
    {
        get => _isWidthVisible;
        set => SetProperty(ref _isWidthVisible, value);
    }

    public bool IsHeightVisible
    {
        get => _isHeightVisible;
        set => SetProperty(ref _isHeightVisible, value);
    }

    public bool IsEdgeSizeVisible
    {
        get => _isEdgeSizeVisible;
        set => SetProperty(ref _isEdgeSizeVisible, value);
    }

    public void SetResize(ResizeTypes resizeType)
    {
        // The type is kept for CalculateImageSize. A type not listed below only updates this
        // field.
        _resizeType = resizeType;

        switch (_resizeType)
        {
            case ResizeTypes.Long:
                SetLongEdge();
                break;
            case ResizeTypes.Short:
                SetShortEdge();
                break;
            case ResizeTypes.Dimensions:
                SetDimensions();
                break;
            case ResizeTypes.Actual:
                SetActualSize();
                break;
        }
    }

    public bool CanExport()
    {
        // Checks the current size against the 15000 cap on both sides.
        return Width <= MaxEdgeSize && Height <= MaxEdgeSize;
    }

    private void SetActualSize()
    {
        IsSizeFixed = true;
        // Actual resets to the original size and fixes it; in batch export the width, height and
        // multiply controls are hidden.
        IsMultiplyVisible = !IsMultiExport;
        IsWidthVisible = !IsMultiExport;
        IsHeightVisible = !IsMultiExport;
        IsEdgeSizeVisible = false;
        Width = _widthOriginal;
        Height = _heightOriginal;
    }

    private void SetLongEdge()
    {
        IsSizeFixed = false;
        IsMultiplyVisible = false;
        IsHeightVisible = false;
        IsWidthVisible = false;
        IsEdgeSizeVisible = true;
        // Starting from the longer original side reproduces the original size, so 6000x4000 gives
        // EdgeSize 6000 and a size of 6000x4000.
        EdgeSize = _widthOriginal > _heightOriginal 
            ? _widthOriginal 
            : _heightOriginal;
    }

    private void SetShortEdge()
    {
        IsSizeFixed = false;
        IsMultiplyVisible = false;
        IsHeightVisible = false;
        IsWidthVisible = false;
        IsEdgeSizeVisible = true;
        // For 6000x4000 this gives EdgeSize 4000, which CalculateImageSize applies to the height,
        // again yielding 6000x4000.
        EdgeSize = _widthOriginal < _heightOriginal 
            ? _widthOriginal 
            : _heightOriginal;
    }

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

    private void CalculateImageSize()
    {
        // With a ratio of 0, width and height are left as they are and nothing is raised.
        if (_ratio == 0) 
            return;

        // Square images count as not long, so Long applies the edge to the height and Short to the
        // width, and both give the same square. Types other than Long or Short also take the
        // height path.
        bool isLongEdge = _widthOriginal > _heightOriginal;

        Size size;
        if (_resizeType == ResizeTypes.Long && isLongEdge || 
            _resizeType == ResizeTypes.Short && !isLongEdge)
        {
            size = CalculateSizeByWidth(_edgeSize);
        }
        else
        {
            size = CalculateSizeByHeight(_edgeSize);
        }

        _width = Convert.ToInt32(size.Width);
        _height = Convert.ToInt32(size.Height);

        RaisePropertyChanged(nameof(Width));
        RaisePropertyChanged(nameof(Height));
        SizeChanged?.Invoke();
    }

    private Size CalculateSizeByHeight(int height)
    {
        // Caps the derived width at 15000 and, when the cap applies, rescales the height to match.
        // At ratio 2, height 9000 gives 15000x7500.
        int width = Math.Min(Convert.ToInt32(height * _ratio), MaxEdgeSize);
        int value = width == MaxEdgeSize ? Convert.ToInt32(width / _ratio) : height;
        return new Size(width, value);
    }

    private Size CalculateSizeByWidth(int width)
    {
        // Applies the same cap to the derived height. At ratio 0.5, width 9000 gives 7500x15000.
        int height = Math.Min(Convert.ToInt32(width / _ratio), MaxEdgeSize);
        return new Size(
            height == MaxEdgeSize ? Convert.ToInt32(height * _ratio) : width, 
            height);
    }

    /// <summary>
    /// Invoked after each recomputed size and skipped when nothing is attached. Because it is
    /// internal, only code in the same assembly can attach to it.
    /// </summary>
    internal Action SizeChanged;
}
