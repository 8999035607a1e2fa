/*
 * Declares the printer operations the print UI relies on: listing printers, and reading a
 * printer's paper and media-type catalogs. It also covers editing settings through the driver's
 * dialog, showing the paper forms dialog and working out page margins from the full set of print
 * options.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Files.Print;
using Common.Infrastructure.DataModels.Print.Enums;
using Luminar.UI.DataModels.Print;

namespace Luminar.UI.Interfaces
{
    /// <summary>
    /// The system's printers, their papers, media types and margins, and the driver's own dialogs.
    /// </summary>
    public interface IPrinterService
    {
        IReadOnlyList<PrinterDescription> GetPrinters();

        PrinterPaperCatalog GetPaperCatalog(string printerName);

        PrinterMediaTypeCatalog GetMediaTypeCatalog(string printerName);

        /// <summary>
        /// mediaType is passed by ref, so a media type changed in the driver dialog can come back
        /// beside the returned paper settings.
        /// </summary>
        PrinterPaperSettings EditPrinterSettings(string printerName, int paperSizeKind, PrinterCustomPaper customPaper, PrintOrientations orientation, bool isBorderless, byte[] driverSettings, ref int mediaType);

        Task ShowPaperFormsDialogAsync(Action<string> onDialogClosed, Func<Task<bool>> onFormsChangedAsync, CancellationToken token);

        /// <summary>
        /// Margins depend on the same options as printing itself: paper, orientation, borderless
        /// mode, saved driver settings, resolution, colour management and media type.
        /// </summary>
        Thickness GetPageMargins(string printerName, Size paperSize, PrinterCustomPaper customPaper, PrintOrientations orientation, bool isBorderless, byte[] driverSettings, int resolutionPpi, bool isColorManagementOff, int mediaType);
    }
}
