/*
 * Lets the user type an exact width or height and keeps the other side at the original aspect
 * ratio. The computed side is capped at 15000 pixels. Each setter recomputes both fields and
 * raises both properties. Apply writes these values over the base width and height.
 */
using System;
using System.Windows;
using Common.Files.Export;

namespace Luminar.UI.ViewModels.Dialogs.Export.ResizeSettings;

public class DimensionsResizeViewModel : ResizeSettingsViewModel
{
    private const int MaxEdgeSize = 15000;
    private int _width;
    private int _height;
    private readonly float _ratio;

    public int Width
    {
        get
        {
            return _width;
        }

        set
        {
            // Zero, negative or unchanged input is ignored and raises no notification.
            if (value > 0 && (_width != value))
            {
                var calculatedSize = CalculateSizeByWidth(value);
                _width = Convert.ToInt32(calculatedSize.Width);
                _height = Convert.ToInt32(calculatedSize.Height);
                this.RaisePropertyChanged(nameof(Width));
                this.RaisePropertyChanged(nameof(Height));
            }
        }
    }

    public int Height
    {
        get
        {
            return _height;
        }

        set
        {
            if (value > 0 && (_height != value))
            {
                var calculatedSize = CalculateSizeByHeight(value);
                _width = Convert.ToInt32(calculatedSize.Width);
                _height = Convert.ToInt32(calculatedSize.Height);
                this.RaisePropertyChanged(nameof(Width));
                this.RaisePropertyChanged(nameof(Height));
            }
        }
    }

    public DimensionsResizeViewModel(int defaultWidth, int defaultHeight) : base(defaultWidth, defaultHeight)
    {
        _width = defaultWidth;
        _height = defaultHeight;
        // A zero height leaves the ratio at zero, which makes both calculators keep the other side
        // unchanged.
        _ratio =
            defaultHeight != 0 ? (float)defaultWidth / defaultHeight : 0.0f;
    }

    public override void Apply(ExportParameters p)
    {
        base.Apply(p);
        p.Width = Width;
        p.Height = Height;
    }

    private Size CalculateSizeByHeight(int height)
    {
        if (_ratio <= 0.0f)
        {
            return new Size(_width, height);
        }

        // Example: with ratio 1.5 and height 12000, the width would be 18000, so it is capped at
        // 15000. The height then becomes 15000 / 1.5 = 10000, keeping the ratio.
        var width = Math.Min(Convert.ToInt32(height * _ratio), MaxEdgeSize);
        var newHeight = width == MaxEdgeSize ? Convert.ToInt32(width / _ratio) : height;

        return new Size(width, newHeight);
    }

    private Size CalculateSizeByWidth(int width)
    {
        if (_ratio <= 0.0f)
        {
            return new Size(width, _height);
        }

        // Example: with ratio 0.5 and width 10000, the height would be 20000, so it is capped at
        // 15000. The width then becomes 15000 * 0.5 = 7500.
        var height = Math.Min(Convert.ToInt32(width / _ratio), MaxEdgeSize);

        return new Size(height == MaxEdgeSize ? Convert.ToInt32(height * _ratio) : width, height);
    }

    public override bool IsValid()
    {
        // Fails when either side exceeds 15000. This can happen with the constructor's size, or
        // when a zero ratio skips the cap.
        return Width <= MaxEdgeSize && Height <= MaxEdgeSize;
    }
}
