/*
 * Wraps a paper size description as a menu item labelled with its display name, exposing its kind
 * and dimensions directly for binding.
 */
using Common.UI.DataModels.Abstract;
using Luminar.UI.DataModels.Print;

namespace Luminar.UI.ViewModels.Dialogs.Print.PrintModules;

public class PaperSizeItemViewModel : CommonMenuItem
{
    public PaperSizeDescription PaperSize { get; }

    public int Kind => this.PaperSize.Kind;

    public double Width => this.PaperSize.Width;

    public double Height => this.PaperSize.Height;

    /// <summary>
    /// Every paper size falls into a single unnamed group.
    /// </summary>
    public string GroupName => string.Empty;

    public PaperSizeItemViewModel(PaperSizeDescription paperSize)
        : base(paperSize.DisplayName)
    {
        this.PaperSize = paperSize;
    }
}
