/*
 * Base for resize modes driven by a single edge length. Setting EdgeSize makes the subclass
 * recompute the other side from the original aspect ratio. Apply writes the calculated width and
 * height over the base values. Restore takes a stored edge only when it is positive.
 */
using Common.Files.Export;

namespace Luminar.UI.ViewModels.Dialogs.Export.ResizeSettings;

public abstract class EdgeResizeViewModel : ResizeSettingsViewModel
{
    private int _edgeSize;
    private int _calculatedWidth;
    private int _calculatedHeight;
    private const int MaxEdgeSize = 15000;

    protected int _originalWidth;
    protected int _originalHeight;
    protected double _ratio;

    public int EdgeSize
    {
        get => _edgeSize;
        set
        {
            // Recalculation runs only when the value actually changes.
            if (SetProperty(ref _edgeSize, value))
            {
                UpdateCalculatedSizes();
            }
        }
    }

    public int CalculatedWidth
    {
        get => _calculatedWidth;
        protected set => SetProperty(ref _calculatedWidth, value);
    }
        
    public int CalculatedHeight
    {
        get => _calculatedHeight;
        protected set => SetProperty(ref _calculatedHeight, value);
    }

    public override void Apply(ExportParameters parameters)
    {
        base.Apply(parameters);
        parameters.Width = CalculatedWidth;
        parameters.Height = CalculatedHeight;
    }

    public override void Restore(ExportParameters p)
    {
        if (p == null)
        {
            return;
        }

        base.Restore(p);
        if (p.ResizeEdge > 0)
        {
            EdgeSize = p.ResizeEdge;
        }
    }

    protected abstract void UpdateCalculatedSizes();

    protected EdgeResizeViewModel(int width, int height) : base(width, height)
    {
        _originalWidth = width;
        _originalHeight = height;
        // A zero width gives a ratio of 0, which subclasses treat as nothing to compute.
        _ratio = (double)width / height;
    }

    public override bool IsValid()
    {
        // Accepts edges from 1 to 15000 inclusive.
        return EdgeSize > 0 && EdgeSize <= MaxEdgeSize;
    }
}
