/*
 * Immutable set of the paper sizes a printer offers, with its default paper kind, orientation and
 * borderless flag. The constructor swaps a null list for an empty one, so PaperSizes is never
 * null.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.DataModels.Print.Enums;

namespace Luminar.UI.DataModels.Print;

public class PrinterPaperCatalog
{
    /// <summary>
    /// Shared placeholder with no paper sizes, kind zero, portrait orientation and borderless off.
    /// </summary>
    public static PrinterPaperCatalog Empty { get; } = new PrinterPaperCatalog(
        Array.Empty<PaperSizeDescription>(), 0, PrintOrientations.Portrait, false);

    public IReadOnlyList<PaperSizeDescription> PaperSizes { get; }
    public int DefaultPaperSizeKind { get; }
    public PrintOrientations DefaultOrientation { get; }
    public bool IsDefaultBorderless { get; }

    public PrinterPaperCatalog(
        IReadOnlyList<PaperSizeDescription> paperSizes,
        int defaultPaperSizeKind,
        PrintOrientations defaultOrientation,
        bool isDefaultBorderless)
    {
        PaperSizes = paperSizes ?? Array.Empty<PaperSizeDescription>();
        DefaultPaperSizeKind = defaultPaperSizeKind;
        DefaultOrientation = defaultOrientation;
        IsDefaultBorderless = isDefaultBorderless;
    }
}
