/*
 * Resizes so that the longer original side equals EdgeSize, scaling the other side by the original
 * aspect ratio.
 */
using Common.Files.Export;
using System;

namespace Luminar.UI.ViewModels.Dialogs.Export.ResizeSettings;

public class LongEdgeResizeViewModel : EdgeResizeViewModel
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

    public LongEdgeResizeViewModel(int defaultWidth, int defaultHeight) : base(defaultWidth, defaultHeight)
    {
        // Starts at the original long edge, so the initial output matches the original size. The
        // explicit recompute covers the case where the setter saw no change.
        EdgeSize = Math.Max(defaultWidth, defaultHeight);
        UpdateCalculatedSizes();
    }

    public override void Apply(ExportParameters parameters)
    {
        base.Apply(parameters);
        parameters.ResizeEdge = Pixels;
        // ResizeEdge ends up holding EdgeSize, the later of the two assignments.
        parameters.ResizeEdge = EdgeSize;
    }

    protected override void UpdateCalculatedSizes()
    {
        if (_ratio == 0)
        {
            return;
        }

        // Example: 6000x4000 has ratio 1.5, so an edge of 3000 gives 3000x2000. A square image
        // takes the else branch and gets the same result.
        if (_originalWidth > _originalHeight)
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
