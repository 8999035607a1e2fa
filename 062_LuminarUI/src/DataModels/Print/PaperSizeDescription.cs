/*
 * Immutable description of one paper size, keyed by an integer kind; a null display name becomes
 * an empty string.
 */
namespace Luminar.UI.DataModels.Print;

public class PaperSizeDescription
{
    public int Kind { get; }
    public string DisplayName { get; }
    public double Width { get; }
    public double Height { get; }

    public PaperSizeDescription(int kind, string displayName, double width, double height)
    {
        Kind = kind;
        DisplayName = displayName ?? string.Empty;
        Width = width;
        Height = height;
    }
}
