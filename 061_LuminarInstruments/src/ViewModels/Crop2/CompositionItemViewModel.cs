/*
 * Presents one composition suggestion as a selectable item with a translated name, a preview
 * bitmap and a grid icon that may be mirrored. The constructor stores the source preview, the
 * crop's alignment and the rule's corner, and then calls UpdateOrientation with no transform.
 * Callers call UpdateOrientation again when the view's rotation or flip changes, and the item
 * rebuilds the preview, its size, the alignment and the mirror flags from the stored source
 * values. Selecting an item only runs the supplied callback, so the owner sets IsSelected.
 */
using Common.ImageProcessing.Primitives;
using Common.Localizer.Helpers;
using Common.MVVM;
using Prism.Commands;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Luminar.Instruments.ViewModels.Crop2;

public class CompositionItemViewModel : ObservableItem
{
    /// <summary>
    /// Relative tolerance for the square test, so sides within 1% of the longer side count as
    /// square.
    /// </summary>
    private const double SquareTolerance = 0.01;

    /// <summary>
    /// Callback run by SelectCommand; the owner decides how selection changes.
    /// </summary>
    private readonly Action<CompositionItemViewModel> _onSelected;
    /// <summary>
    /// The untransformed preview; each UpdateOrientation call starts again from this bitmap.
    /// </summary>
    private readonly BitmapSource? _sourcePreview;
    /// <summary>
    /// Alignment of the untransformed crop; it is transposed when the view is rotated by a quarter
    /// turn.
    /// </summary>
    private readonly CompositionAlignmentEnum _sourceAlignment;
    /// <summary>
    /// Corner derived from the suggestion's rule and grid before any display mapping.
    /// </summary>
    private readonly CompositionGridCornerEnum _sourceCorner;

    private DelegateCommand? _selectCommand;
    private BitmapSource? _preview;
    private Size _previewSize;
    private CompositionAlignmentEnum _alignment;
    private bool _isIconMirroredHorizontally;
    private bool _isIconMirroredVertically;
    private bool _isSelected;

    public CompositionSuggestion Suggestion { get; }
    public string Name { get; }
    public CompositionGridEnum Grid { get; }

    public BitmapSource? Preview
    {
        get => _preview;
        // The callback raises HasPreview so that bindings that depend on it update whenever the
        // preview changes.
        private set => SetProperty(ref _preview, value, () => RaisePropertyChanged(nameof(HasPreview)), nameof(Preview));
    }

    public Size PreviewSize
    {
        get => _previewSize;
        private set => SetProperty(ref _previewSize, value, nameof(PreviewSize));
    }

    public CompositionAlignmentEnum Alignment
    {
        get => _alignment;
        private set => SetProperty(ref _alignment, value, nameof(Alignment));
    }

    public bool IsIconMirroredHorizontally
    {
        get => _isIconMirroredHorizontally;
        private set => SetProperty(ref _isIconMirroredHorizontally, value, nameof(IsIconMirroredHorizontally));
    }

    public bool IsIconMirroredVertically
    {
        get => _isIconMirroredVertically;
        private set => SetProperty(ref _isIconMirroredVertically, value, nameof(IsIconMirroredVertically));
    }

    public bool HasPreview => Preview != null;

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value, nameof(IsSelected));
    }

    /// <summary>
    /// Created lazily on first access; it passes this item to the callback and leaves IsSelected
    /// unchanged.
    /// </summary>
    public DelegateCommand SelectCommand => _selectCommand ??= new DelegateCommand(() => _onSelected?.Invoke(this));

    public CompositionItemViewModel(CompositionSuggestion suggestion,
        BitmapSource? preview,
        Action<CompositionItemViewModel> onSelected)
    {
        Suggestion = suggestion;
        _sourcePreview = preview;
        _onSelected = onSelected;
        Grid = suggestion.Grid;
        // The grid's name comes first, then a name taken from the rule, and "Composition" when
        // neither matches; the result is then translated.
        Name = GetName(suggestion.Rule, suggestion.Grid).Translate();
        // A suggestion without a crop falls back to the default IntSize for the alignment test.
        _sourceAlignment = GetAlignment(suggestion.Crop?.CropSize ?? default);
        _sourceCorner = CompositionGridCornerHelper.FromRule(suggestion.Rule, suggestion.Grid);

        // With no transform the preview and alignment start in source orientation.
        UpdateOrientation(null, isTransposed: false);
    }

    /// <summary>
    /// Rebuilds all display state from the stored source values each time, so repeated calls do not
    /// compound transforms.
    /// </summary>
    public void UpdateOrientation(Func<BitmapSource, BitmapSource?>? transform, bool isTransposed, Func<CompositionGridCornerEnum, CompositionGridCornerEnum>? toDisplayCorner = null)
    {
        // A transform that returns null clears the preview, sets PreviewSize to Size.Empty and
        // makes HasPreview false.
        var preview = _sourcePreview is not null && transform is not null
            ? transform(_sourcePreview)
            : _sourcePreview;
        Preview = preview;
        PreviewSize = preview is not null
            ? new Size(preview.PixelWidth, preview.PixelHeight)
            : Size.Empty;
        Alignment = isTransposed ? Transpose(_sourceAlignment) : _sourceAlignment;
        // Without a mapping function the source corner is shown as it is.
        var displayCorner = toDisplayCorner is not null ? toDisplayCorner(_sourceCorner) : _sourceCorner;
        // GetMirror receives the corner the icon artwork is drawn for, based on the grid and the
        // current alignment, along with the corner to display, and returns the two flip flags.
        var (isMirroredHorizontally, isMirroredVertically) = CompositionGridCornerHelper.GetMirror(
            GetIconDefaultCorner(Grid, Alignment), displayCorner);
        IsIconMirroredHorizontally = isMirroredHorizontally;
        IsIconMirroredVertically = isMirroredVertically;
    }

    /// <summary>
    /// Only the spiral and triangle icons have a corner orientation; other grids give None.
    /// </summary>
    private static CompositionGridCornerEnum GetIconDefaultCorner(CompositionGridEnum grid, CompositionAlignmentEnum alignment)
    {
        var isVertical = alignment == CompositionAlignmentEnum.Vertical;

        return grid switch
        {
            CompositionGridEnum.GoldenSpiral => isVertical ? CompositionGridCornerEnum.TopRight : CompositionGridCornerEnum.BottomRight,
            CompositionGridEnum.GoldenTriangle => isVertical ? CompositionGridCornerEnum.TopLeft : CompositionGridCornerEnum.BottomLeft,
            _ => CompositionGridCornerEnum.None
        };
    }

    /// <summary>
    /// For example, 1000x995 gives a tolerance of 10 and a difference of 5, so the result is
    /// Square; 1000x1500 gives a tolerance of 15 and a difference of 500, so it is Vertical.
    /// </summary>
    private static CompositionAlignmentEnum GetAlignment(IntSize cropSize)
    {
        var maxSide = Math.Max(cropSize.Width, cropSize.Height);
        // The floor of 1 keeps small sizes workable: for 50x49 the relative tolerance is 0.5, it
        // is raised to 1, and the result is Square.
        var squareTolerance = Math.Max(1d, maxSide * SquareTolerance);

        if (Math.Abs(cropSize.Width - cropSize.Height) <= squareTolerance)
            return CompositionAlignmentEnum.Square;

        // Once near-square sizes are excluded, a crop that is taller than it is wide is Vertical.
        return cropSize.Width <= cropSize.Height
            ? CompositionAlignmentEnum.Vertical
            : CompositionAlignmentEnum.Horizontal;
    }

    /// <summary>
    /// Swaps Horizontal and Vertical; Square and any other value stay as they are.
    /// </summary>
    private static CompositionAlignmentEnum Transpose(CompositionAlignmentEnum alignment)
    {
        return alignment switch
        {
            CompositionAlignmentEnum.Horizontal => CompositionAlignmentEnum.Vertical,
            CompositionAlignmentEnum.Vertical => CompositionAlignmentEnum.Horizontal,
            _ => alignment
        };
    }

    private static string GetName(CompositionRuleEnum rule, CompositionGridEnum grid)
    {
        if (CompositionGridHelper.GetName(grid) is { } gridName)
            return gridName;

        // Several corner variants of the spiral and of the triangle share one name, so the list
        // does not tell the variants apart.
        return rule switch
        {
            CompositionRuleEnum.Thirds => "Rule of Thirds",
            CompositionRuleEnum.GoldenRatio => "Golden Ratio",
            CompositionRuleEnum.SpiralTopLeft => "Golden Spiral",
            CompositionRuleEnum.SpiralTopRight => "Golden Spiral",
            CompositionRuleEnum.SpiralBottomLeft => "Golden Spiral",
            CompositionRuleEnum.SpiralBottomRight => "Golden Spiral",
            CompositionRuleEnum.TriangleTopLeft => "Golden Triangle",
            CompositionRuleEnum.TriangleBottomLeft => "Golden Triangle",
            CompositionRuleEnum.CenterHorizontal => "Centered",
            CompositionRuleEnum.CenterVertical => "Centered",
            _ => "Composition"
        };
    }
}
