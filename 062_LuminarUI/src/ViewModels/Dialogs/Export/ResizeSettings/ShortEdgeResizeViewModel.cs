/*
 * Resizes so that the shorter original side equals EdgeSize, scaling the other side by the
 * original aspect ratio.
 */
using Common.Files.Export;
using System;

namespace Luminar.UI.ViewModels.Dialogs.Export.ResizeSettings;

public class ShortEdgeResizeViewModel : EdgeResizeViewModel
{
    private int _pixels;

    public int Pixels
    {
        get => _pixels;
        set
        {
            SetProperty(ref _pixels, value);
        }
    }

    public ShortEdgeResizeViewModel(int defaultWidth, int defaultHeight) : base(defaultWidth, defaultHeight)
    {
        // Starts at the original short edge, giving the original size until the user edits it.
        EdgeSize = Math.Min(defaultWidth, defaultHeight);
        UpdateCalculatedSizes();
    }

    public override void Apply(ExportParameters parameters)
    {
        base.Apply(parameters);
        parameters.ResizeEdge = Pixels;
        // ResizeEdge ends up holding EdgeSize.
        parameters.ResizeEdge = EdgeSize;
    }

    protected override void UpdateCalculatedSizes()
    {
        if (_ratio == 0)
        {
            return;
        }

        // Example: 4000x6000 has ratio about 0.667, so an edge of 2000 gives 2000x3000. Landscape
        // and square images set the height to the edge instead.
        if (_originalWidth < _originalHeight)
        {
            CalculatedWidth = EdgeSize;
            CalculatedHeight = (int)Math.Round(EdgeSize / _ratio);
        }
        else
        {
            CalculatedHeight = EdgeSize;
            CalculatedWidth = (int)Math.Round(EdgeSize * _ratio);
        }
    }
}
