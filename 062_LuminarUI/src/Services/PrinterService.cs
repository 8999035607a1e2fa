/*
 * Lists Windows print queues, builds paper and media-type catalogs from printer drivers, hosts the
 * driver's preferences dialog and the native paper forms dialog, computes page margins, and prints
 * rendered pages. Queue data comes from System.Printing, paper data from System.Drawing.Printing,
 * and the rest from spooler calls through PrinterNativeMethods. Printing runs on a dedicated STA
 * thread: it resolves one PrintTicket from the user or default ticket plus stored driver settings,
 * media type, paper, orientation, borderless, resolution and color management, and then spools
 * through an XPS document writer or a GDI devmode. The static DriverLock is shared by every
 * instance and wraps driver calls one at a time. The PDF queue name is cached lazily per instance.
 * PDF and JPEG export go straight to their writers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Printing.Interop;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Windows.Xps;
using Common.Files.Print;
using Common.Infrastructure.DataModels.Print.Enums;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Luminar.UI.DataModels.Print;
using Luminar.UI.Interfaces;

namespace Luminar.UI.Services;

using Dispatcher = System.Windows.Threading.Dispatcher;

public class PrinterService : IPrinterService
{
    /// <summary>
    /// Compared case-insensitively with both a queue's driver name and its queue name. Matching
    /// queues are left out of GetPrinters but serve as the paper catalog source when no printer is
    /// named.
    /// </summary>
    private const string PdfPrinterName = "Microsoft Print to PDF";
    private const string PaperFormsDialogCommandLine = "/s /t0";
    /// <summary>
    /// Combined with the mask below, a user form kind always falls between 0x4000_0000 and
    /// 0x7FFF_FFFF, so it stays a positive int.
    /// </summary>
    private const int UserPaperFormKindBase = 0x4000_0000;
    private const uint UserPaperFormKindMask = 0x3FFF_FFFFu;
    /// <summary>
    /// FNV constants for the name hash in GetUserPaperFormKind.
    /// </summary>
    private const uint FnvOffsetBasis = 2166136261u;
    private const uint FnvPrime = 16777619u;
    /// <summary>
    /// A paper size with this raw kind is dropped by IsListedPaperSize, both from catalogs and from
    /// custom-paper matching.
    /// </summary>
    private const int DriverUserPaperKind = 256;
    /// <summary>
    /// Divides spooler form sizes given in thousandths of a millimeter to get inches.
    /// </summary>
    private const double MicrometersPerInch = 25400d;

    // Win32 spooler and printer-driver calls share process-wide driver and device context state.
    // Keep them serialized behind one lock.
    private static readonly object DriverLock = new();
    /// <summary>
    /// Both namespaces are declared on the root of the color-management delta ticket built by
    /// CreateColorManagementOffTicket.
    /// </summary>
    private static readonly XNamespace PrintSchemaFramework = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
    private static readonly XNamespace PrintSchemaKeywords = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";

    // Enumeration covers local and connected queues.
    private static readonly EnumeratedPrintQueueTypes[] QueueTypes =
    [
        EnumeratedPrintQueueTypes.Local,
        EnumeratedPrintQueueTypes.Connections
    ];

    // Fallback paper sizes in hundredths of an inch, used when no printer driver reports any.
    private static readonly PaperSize[] StandardPaperSizes =
    [
        CreatePaperSize(PaperKind.Letter, "Letter", 850, 1100),
        CreatePaperSize(PaperKind.Legal, "Legal", 850, 1400),
        CreatePaperSize(PaperKind.Executive, "Executive", 725, 1050),
        CreatePaperSize(PaperKind.Tabloid, "Tabloid", 1100, 1700),
        CreatePaperSize(PaperKind.A3, "A3", 1169, 1654),
        CreatePaperSize(PaperKind.A4, "A4", 827, 1169),
        CreatePaperSize(PaperKind.A5, "A5", 583, 827),
        CreatePaperSize(PaperKind.A6, "A6", 413, 583),
        CreatePaperSize(PaperKind.B5, "B5 (JIS)", 717, 1012)
    ];

    /// <summary>
    /// The factory runs once per instance, on the first GetPaperCatalog call without a printer
    /// name. FindPdfPrinterName catches its own exceptions, so a failed lookup caches null, and
    /// later calls then fall back to the default printer.
    /// </summary>
    private readonly Lazy<string?> _pdfPrinterName = new(FindPdfPrinterName);

    /// <summary>
    /// Each enumerated queue becomes a description with its full name, display name, driver name
    /// and a default flag. The flag is set by a case-insensitive full-name match against the
    /// default queue. Any exception is logged and yields an empty list.
    /// </summary>
    public IReadOnlyList<PrinterDescription> GetPrinters()
    {
        try
        {
            using var server = new LocalPrintServer();
            // The default name is read first and its PrintQueue disposed at once, so only a string
            // is kept for the comparison below.
            string? defaultQueueName = GetDefaultQueueName(server);
            using var queues = server.GetPrintQueues(QueueTypes);

            // ToList forces the lazy query to run here, while the server and the queue collection
            // are still inside their using scopes.
            return queues
                .Where(queue => !IsPdfPrinter(queue))
                .Select(queue => new PrinterDescription(
                    queue.FullName,
                    GetQueueDisplayName(queue),
                    GetQueueDriverName(queue),
                    IsSameQueue(queue.FullName, defaultQueueName)))
                .ToList();
        }
        catch (Exception ex)
        {
            Log.Error("Print: failed to enumerate print queues", ex);
            return [];
        }
    }

    /// <summary>
    /// The PDF queue is not filtered out here, and the description is always flagged as default.
    /// Null is returned when there is no default queue or the lookup throws.
    /// </summary>
    public PrinterDescription? GetDefaultPrinter()
    {
        try
        {
            using PrintQueue? queue = LocalPrintServer.GetDefaultPrintQueue();
            return queue is null
                ? null
                : new PrinterDescription(
                    queue.FullName,
                    GetQueueDisplayName(queue),
                    GetQueueDriverName(queue),
                    true);
        }
        catch (Exception ex)
        {
            Log.Error("Print: failed to resolve the default print queue", ex);
            return null;
        }
    }

    /// <summary>
    /// A named printer gets only its driver catalog. Without a name, the catalog comes from the PDF
    /// queue, else the default printer, else the built-in standard sizes. In that case, spooler
    /// forms not already listed by name are appended.
    /// </summary>
    public PrinterPaperCatalog GetPaperCatalog(string? printerName)
    {
        lock (DriverLock)
        {
            if (!string.IsNullOrEmpty(printerName))
                return GetDriverPaperCatalog(printerName);

            string? pdfPrinterName = _pdfPrinterName.Value ?? GetDefaultPrinter()?.Name;
            PrinterPaperCatalog fallback = GetDriverPaperCatalog(pdfPrinterName);
            // An empty list means the driver was invalid, listed nothing usable, or threw.
            if (fallback.PaperSizes.Count == 0)
                fallback = GetStandardPaperCatalog();
            return AddUserPaperForms(fallback);
        }
    }

    /// <summary>
    /// Returns the driver's media types and the devmode's current media type. An empty name, an
    /// invalid printer, no reported types, or any exception yields the Empty catalog.
    /// </summary>
    public PrinterMediaTypeCatalog GetMediaTypeCatalog(string? printerName)
    {
        if (string.IsNullOrEmpty(printerName))
            return PrinterMediaTypeCatalog.Empty;

        lock (DriverLock)
        {
            try
            {
                var printerSettings = new PrinterSettings { PrinterName = printerName };
                if (!printerSettings.IsValid)
                    return PrinterMediaTypeCatalog.Empty;

                // The port name comes from a queue enumeration and may be null when the queue is
                // not found. DeviceCapabilities receives it as given.
                IReadOnlyList<KeyValuePair<int, string>> mediaTypes =
                    GetDriverMediaTypes(printerName, GetQueuePortName(printerName));
                return mediaTypes.Count == 0
                    ? PrinterMediaTypeCatalog.Empty
                    : new PrinterMediaTypeCatalog(mediaTypes, GetDefaultMediaType(printerSettings));
            }
            catch (Exception ex)
            {
                Log.Error($"Print: failed to read media types of '{printerName}'", ex);
                return PrinterMediaTypeCatalog.Empty;
            }
        }
    }

    /// <summary>
    /// Opens the driver's preferences with the requested paper, orientation, borderless mode,
    /// driver settings and media type applied, and returns what the user accepted. Null is returned
    /// for an empty name, an invalid printer, a cancelled or failed dialog, or an exception. The
    /// mediaType argument changes only when the user confirms.
    /// </summary>
    public PrinterPaperSettings? EditPrinterSettings(
        string printerName,
        int paperSizeKind,
        PrinterCustomPaper? customPaper,
        PrintOrientations orientation,
        bool isBorderless,
        byte[]? driverSettings,
        ref int mediaType)
    {
        if (string.IsNullOrEmpty(printerName))
            return null;

        try
        {
            var printerSettings = new PrinterSettings { PrinterName = printerName };
            // DriverLock is taken only around single driver calls, so the lock is not held while
            // the modal driver dialog is open.
            PageSettings? pageSettings = InDriverLock(() => CreatePageSettings(printerSettings, paperSizeKind, orientation));
            if (pageSettings is null)
                return null;

            // A paper kind of -1 marks custom paper. Only then is the custom size passed into the
            // devmode before the dialog.
            PrinterCustomPaper? paper = paperSizeKind == -1 ? customPaper : null;

            // The printer driver shows its own preferences dialog, owned by the active WPF window.
            if (!TryShowDocumentProperties(printerName, printerSettings, pageSettings, ref paper, ref isBorderless, ref driverSettings, ref mediaType))
                return null;

            // Read after TryShowDocumentProperties has copied the accepted devmode into
            // pageSettings, so this reflects the user's choice.
            PrintOrientations resolvedOrientation = pageSettings.Landscape
                ? PrintOrientations.Landscape
                : PrintOrientations.Portrait;

            PrinterCustomPaper? settingsPaper = InDriverLock(() => GetCustomPaper(printerSettings, paper));
            // -1 when a custom paper survives GetCustomPaper. Otherwise it is the accepted raw
            // kind, or the requested kind when pageSettings has no paper size.
            int resolvedPaperSizeKind = settingsPaper is not null
                ? -1
                : pageSettings.PaperSize?.RawKind ?? paperSizeKind;

            return new PrinterPaperSettings(printerName, resolvedPaperSizeKind, resolvedOrientation, isBorderless, settingsPaper, driverSettings);
        }
        catch (Exception ex)
        {
            Log.Error($"Print: failed to edit printing preferences for '{printerName}'", ex);
            return null;
        }
    }

    /// <summary>
    /// Returns null for an invalid printer. The default page settings are cloned so that changing
    /// paper and orientation does not touch printerSettings.DefaultPageSettings. When no listed
    /// size has the requested raw kind, the driver's default paper is kept.
    /// </summary>
    private static PageSettings? CreatePageSettings(
        PrinterSettings printerSettings,
        int paperSizeKind,
        PrintOrientations orientation)
    {
        if (!printerSettings.IsValid)
            return null;

        var pageSettings = (PageSettings)printerSettings.DefaultPageSettings.Clone();
        PaperSize? paperSize = printerSettings.PaperSizes.Cast<PaperSize>()
            .FirstOrDefault(size => size.RawKind == paperSizeKind);
        if (paperSize is not null)
            pageSettings.PaperSize = paperSize;
        pageSettings.Landscape = orientation == PrintOrientations.Landscape;
        return pageSettings;
    }

    /// <summary>
    /// Keeps the edited paper only while the driver lists no regular size with the same driver
    /// paper kind and the same dimensions. When such a size exists, null lets the caller report
    /// that size's raw kind instead. A paper without a size always yields null.
    /// </summary>
    private static PrinterCustomPaper? GetCustomPaper(PrinterSettings printerSettings, PrinterCustomPaper? editedPaper)
    {
        if (editedPaper?.HasSize != true)
            return null;

        return !printerSettings.PaperSizes.Cast<PaperSize>()
            .Any(IsCustomPaperSize)
                ? editedPaper
                : null;

        // editedPaper is known to be non-null here because of the HasSize guard above.
        bool IsCustomPaperSize(PaperSize paperSize)
        {
            return paperSize.RawKind == editedPaper.DriverPaperKind &&
                   IsListedPaperSize(paperSize) &&
                   IsSamePaperSize(paperSize, editedPaper);
        }
    }

    /// <summary>
    /// A size counts as listed only if its raw kind is not DriverUserPaperKind and both dimensions
    /// are positive.
    /// </summary>
    private static bool IsListedPaperSize(PaperSize paperSize)
    {
        return paperSize.RawKind != DriverUserPaperKind &&
               paperSize.Width > 0 &&
               paperSize.Height > 0;
    }

    /// <summary>
    /// The driver size is in hundredths of an inch and the custom paper in tenths of a millimeter.
    /// Both are converted to PrintPageLayout units before PrintPageLayout.IsSamePaperSize compares
    /// them.
    /// </summary>
    private static bool IsSamePaperSize(PaperSize paperSize, PrinterCustomPaper paper)
    {
        return PrintPageLayout.IsSamePaperSize(
            new Size(PrintPageLayout.FromHundredthsOfInch(paperSize.Width),
                PrintPageLayout.FromHundredthsOfInch(paperSize.Height)),
            new Size(PrintPageLayout.FromTenthsOfMillimeter(paper.Width),
                PrintPageLayout.FromTenthsOfMillimeter(paper.Length)));
    }

    /// <summary>
    /// Opens the local print server with a null name and asks for a Forms change notification. It
    /// then shows the modal forms dialog and reports the confirmed form name, and after that keeps
    /// calling onFormsChangedAsync on each further Forms change. The loop ends on cancellation,
    /// when the callback returns true, or when the notification cannot be rearmed.
    /// </summary>
    public async Task ShowPaperFormsDialogAsync(
        Action<string?>? onDialogClosed,
        Func<Task<bool>> onFormsChangedAsync,
        CancellationToken token)
    {
        const int PrinterChangeForms = 0x0007_0000;

        // The sentinel values tell the finally block which handles were actually obtained.
        nint changeHandle = PrinterNativeMethods.InvalidHandleValue;
        nint serverHandle = IntPtr.Zero;
        try
        {
            // The notification is optional. If OpenPrinter or FindFirstPrinterChangeNotification
            // fails, changeHandle stays invalid and the method falls back to a single refresh
            // below.
            if (PrinterNativeMethods.OpenPrinter(null, out serverHandle, IntPtr.Zero))
            {
                changeHandle = PrinterNativeMethods.FindFirstPrinterChangeNotification(
                    serverHandle,
                    PrinterChangeForms,
                    0,
                    IntPtr.Zero);
            }

            nint ownerHandle = GetOwnerHandle();
            string? confirmedFormName;
            using (var selectionHook = new PaperFormsSelectionHook())
            {
                // PrintUIEntryW displays the complete native paper form dialog. Returning from it thus is
                // not a generic dialog-closed signal. A confirmed form name lets callers commit synchronously
                // while the Forms change notification covers Close/Delete and pending refreshes.
                PrinterNativeMethods.PrintUIEntryW(ownerHandle, IntPtr.Zero, PaperFormsDialogCommandLine, 1);
                confirmedFormName = selectionHook.ConfirmedFormName;
            }

            // If forms already changed while the dialog was open, null is passed instead of the
            // confirmed name. The caller then refreshes rather than committing a name that may no
            // longer match the current forms.
            onDialogClosed?.Invoke(HasFormsChanged(changeHandle) ? null : confirmedFormName);
            // Without a notification, one refresh is requested and no waiting takes place.
            if (changeHandle == PrinterNativeMethods.InvalidHandleValue)
            {
                await onFormsChangedAsync();
                return;
            }

            nint waitHandleValue = changeHandle;
            while (!token.IsCancellationRequested)
            {
                // The blocking wait runs on the thread pool so the calling thread keeps running.
                // Passing CancellationToken.None makes the task always start, so a cancelled token
                // returns false from WaitForFormsChange instead of throwing when awaited.
                bool formsChanged = await Task.Run(() => WaitForFormsChange(waitHandleValue, token), CancellationToken.None);
                if (!formsChanged)
                    return;

                // Rearming before the callback resets the signaled handle, so a change made while
                // the callback runs signals it again for the next wait.
                bool isRearmed = PrinterNativeMethods.FindNextPrinterChangeNotification(
                    waitHandleValue, out _, IntPtr.Zero, IntPtr.Zero);

                // Keep refreshing on further form changes until the callback reports completion or the
                // notification can no longer be rearmed.
                if (await onFormsChangedAsync() || !isRearmed)
                    return;
            }
        }
        catch (Exception ex)
        {
            Log.Error("Print: failed to show the paper forms dialog", ex);
        }
        finally
        {
            // Both handles are released on every path, including exceptions and early returns.
            if (changeHandle != PrinterNativeMethods.InvalidHandleValue)
                PrinterNativeMethods.FindClosePrinterChangeNotification(changeHandle);
            if (serverHandle != IntPtr.Zero)
                PrinterNativeMethods.ClosePrinter(serverHandle);
        }
    }

    /// <summary>
    /// Builds the same ticket that printing would use and derives margins from the queue's
    /// capabilities for it. An empty name, an unknown queue, missing imageable data or any
    /// exception yields PrintPageLayout.DefaultMargins. Exceptions here are not logged.
    /// </summary>
    public Thickness GetPageMargins(
        string? printerName,
        Size paperSize,
        PrinterCustomPaper? customPaper,
        PrintOrientations orientation,
        bool isBorderless,
        byte[]? driverSettings,
        int resolutionPpi,
        bool isColorManagementOff,
        int mediaType)
    {
        if (string.IsNullOrEmpty(printerName))
            return PrintPageLayout.DefaultMargins;

        lock (DriverLock)
        {
            try
            {
                using var server = new LocalPrintServer();
                using PrintQueueCollection queues = server.GetPrintQueues(QueueTypes);
                PrintQueue? queue = FindQueue(queues, printerName);
                if (queue is null)
                    return PrintPageLayout.DefaultMargins;

                PrintTicket ticket = CreatePrintTicket(queue, paperSize, customPaper, orientation, isBorderless, driverSettings, resolutionPpi, isColorManagementOff, mediaType);
                return GetPageMargins(queue.GetPrintCapabilities(ticket)) ?? PrintPageLayout.DefaultMargins;
            }
            catch (Exception)
            {
                return PrintPageLayout.DefaultMargins;
            }
        }
    }

    /// <summary>
    /// Printing runs on a new STA background thread, and the returned task completes from that
    /// thread's finally block. An exception therefore ends the task with false rather than faulting
    /// it. RunContinuationsAsynchronously keeps the awaiting code from continuing inline on the
    /// print thread.
    /// </summary>
    public Task<bool> TryPrintAsync(
        PrintParameters parameters,
        Size paperSize,
        PrintPageRenderer pages,
        CancellationToken token)
    {
        // Read on the calling thread, because WPF window properties may only be accessed from the
        // thread that owns the window.
        string documentName = Application.Current?.MainWindow?.Title ?? string.Empty;
        var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        var thread = new Thread(() =>
        {
            bool isCompleted = false;
            try
            {
                isCompleted = TryPrint(parameters, paperSize, documentName, pages, token);
                // Shut down the print thread's dispatcher so its WPF objects are released.
                Dispatcher.FromThread(Thread.CurrentThread)?.InvokeShutdown();
            }
            catch (Exception ex)
            {
                Log.Error($"Print: the print thread failed on '{parameters?.PrinterName}'", ex);
            }
            finally
            {
                // Complete after the print thread has finished with the page renderer. The caller may
                // safely close the designer window after awaiting this task.
                completion.TrySetResult(isCompleted);
            }
        })
        {
            // A background thread does not keep the process alive if the application exits during
            // printing.
            IsBackground = true,
            Name = "Print"
        };

        // The apartment state must be set before Start. WPF objects created by the renderer and
        // the XPS writer need an STA thread.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();

        return completion.Task;
    }

    /// <summary>
    /// Flow: take the first page, find the queue, resolve ticket and capabilities under DriverLock,
    /// compute imageable size and margins, then spool through the XPS writer or through GDI with a
    /// devmode built from the ticket. No pages, an unknown queue, cancellation or any exception
    /// returns false.
    /// </summary>
    private static bool TryPrint(PrintParameters? parameters, Size paperSize, string documentName, PrintPageRenderer pages, CancellationToken token)
    {
        string? printerName = parameters?.PrinterName;

        try
        {
            // WPF renderers instantiate DependencyObjects under a DispatcherSynchronizationContext. Start
            // the shared page enumerator before entering the driver lock and pagination pipeline on this
            // dedicated STA print thread so the WPF rendering path remains on the same thread.
            if (!pages.MoveNext())
                return false;

            using var server = new LocalPrintServer();
            using PrintQueueCollection queues = server.GetPrintQueues(QueueTypes);
            PrintQueue? queue = FindQueue(queues, printerName);
            if (queue is null)
            {
                Log.Error($"Print: the printer '{printerName}' was not found");
                return false;
            }

            // Resolve the complete ticket and capability result under the driver lock, then continue
            // spooling outside that scope.
            PrintTicket ticket = InDriverLock(() => CreatePrintTicket(queue, paperSize, parameters!.CustomPaper, parameters.Orientation, parameters.IsBorderless, parameters.DriverSettings, parameters.ResolutionPpi, parameters.ColorProfileKind == PrintColorProfileKinds.NoColorAdjustment, parameters!.MediaType));
            PrintCapabilities capabilities = InDriverLock(() => queue.GetPrintCapabilities(ticket));

            // PrintCapabilities expose the oriented page size and imageable area. Use them for the page
            // size and margins.
            var imageableSize = new Size(
                capabilities.OrientedPageMediaWidth ?? paperSize.Width,
                capabilities.OrientedPageMediaHeight ?? paperSize.Height);
            Thickness margins = GetPageMargins(capabilities) ?? PrintPageLayout.DefaultMargins;

            // IsXpsDriver opens a native printer handle, so it also runs under DriverLock.
            if (InDriverLock(() => IsXpsDriver(queue.FullName)))
            {
                var paginator = new PrintPagePaginator(pages, imageableSize, margins, parameters!.IsZoomToFillEnabled, parameters.IsRotateToFillEnabled, token);
                // The spooler job description becomes the main window title captured in
                // TryPrintAsync, or an empty string.
                queue.CurrentJobSettings.Description = documentName;

                // XPS drivers accept the ticket directly.
                return WriteDocument(PrintQueue.CreateXpsDocumentWriter(queue), paginator, ticket);
            }

            // Non-XPS drivers receive a GDI devmode that corresponds to the ticket.
            byte[] devMode = InDriverLock(() => PrinterDevMode.FromPrintTicket(queue, ticket));
            PrinterDevMode.TrySetPaper(devMode, parameters!.CustomPaper);
            if (parameters.ColorProfileKind == PrintColorProfileKinds.NoColorAdjustment)
                PrinterDevMode.TrySetColorManagementOff(devMode);
            return PrintGdiWriter.TryPrint(queue.FullName, devMode, documentName, parameters, imageableSize, margins, pages, token);
        }
        catch (OperationCanceledException)
        {
            return false;
        }
        catch (Exception ex)
        {
            Log.Error($"Print: failed to print on '{printerName}'", ex);
            return false;
        }
    }

    // Runs a driver call under the shared driver lock.
    private static T InDriverLock<T>(Func<T> driverCall)
    {
        lock (DriverLock)
            return driverCall();
    }

    /// <summary>
    /// Null parameters or an empty path return false without calling the writer.
    /// </summary>
    public bool TrySaveToPdf(
        string filePath,
        PrintParameters parameters,
        Size paperSize,
        PrintPageRenderer pages,
        CancellationToken token)
    {
        return parameters is not null
            && !string.IsNullOrEmpty(filePath)
            && PrintPdfWriter.TrySave(filePath, parameters, paperSize, pages, token);
    }

    /// <summary>
    /// The short-circuit also skips the writer, so no file work starts for null parameters or an
    /// empty folder.
    /// </summary>
    public async Task<bool> TrySaveToJpegAsync(
        string folderPath,
        PrintParameters parameters,
        Size paperSize,
        PrintPageRenderer pages,
        CancellationToken token)
    {
        return parameters is not null
            && !string.IsNullOrEmpty(folderPath)
            && await PrintJpegWriter.TrySaveAsync(folderPath, parameters, paperSize, pages, token);
    }


    /// <summary>
    /// Turns the asynchronous XPS write into a blocking call. A nested dispatcher frame pumps
    /// messages on the print thread until WritingCompleted clears it. Errors and cancellation
    /// return false. Cancellation errors are not logged.
    /// </summary>
    private static bool WriteDocument(XpsDocumentWriter writer, PrintPagePaginator paginator, PrintTicket ticket)
    {
        var frame = new DispatcherFrame();
        bool isWritten = false;

        // The handler is attached before WriteAsync starts, so a quick completion cannot be missed
        // and leave the frame running.
        writer.WritingCompleted += (_, args) =>
        {
            if (args.Error is not null && args.Error is not OperationCanceledException)
                Log.Error("Print: failed to write the XPS print job", args.Error);
            isWritten = args.Error is null && !args.Cancelled;
            frame.Continue = false;
        };

        writer.WriteAsync(paginator, ticket);
        Dispatcher.PushFrame(frame);
        return isWritten;
    }

    /// <summary>
    /// Opens the printer and reads its level 8 driver information into DriverInfo8, then tests bit
    /// 0x2 of PrinterDriverAttributes. An open failure, a zero size, a failed read or an exception
    /// all return false. The buffer and the printer handle are released in finally.
    /// </summary>
    private static bool IsXpsDriver(string printerName)
    {
        if (!PrinterNativeMethods.OpenPrinter(printerName, out nint printerHandle, IntPtr.Zero))
            return false;

        nint information = IntPtr.Zero;
        try
        {
            // The first call passes no buffer and only reports the byte count needed for the
            // second call.
            PrinterNativeMethods.GetPrinterDriver(printerHandle, null, 8, IntPtr.Zero, 0, out int requiredBytes);
            if (requiredBytes <= 0)
                return false;

            information = Marshal.AllocHGlobal(requiredBytes);
            if (!PrinterNativeMethods.GetPrinterDriver(printerHandle, null, 8, information, requiredBytes, out _))
                return false;

            var driverInformation = Marshal.PtrToStructure<DriverInfo8>(information);
            return (driverInformation.PrinterDriverAttributes & 0x2u) != 0;
        }
        catch (Exception ex)
        {
            Log.Error($"Print: failed to read the driver attributes of '{printerName}'", ex);
            return false;
        }
        finally
        {
            if (information != IntPtr.Zero)
                Marshal.FreeHGlobal(information);
            PrinterNativeMethods.ClosePrinter(printerHandle);
        }
    }

    /// <summary>
    /// Starts from a clone of the user ticket, else of the default ticket, else an empty ticket.
    /// Driver settings, media type and custom paper are applied through PrinterDevMode, then
    /// orientation, borderless and a single copy are set. A capability-matched media size and
    /// resolution follow when found. Finally the ticket is merged with an optional color-management
    /// delta and validated by the queue.
    /// </summary>
    private static PrintTicket CreatePrintTicket(
        PrintQueue queue,
        Size paperSize,
        PrinterCustomPaper? customPaper,
        PrintOrientations orientation,
        bool isBorderless,
        byte[]? driverSettings,
        int resolutionPpi,
        bool isColorManagementOff,
        int mediaType)
    {
        // Cloning keeps edits away from the queue's own ticket objects.
        PrintTicket? userTicket = queue.UserPrintTicket?.Clone();
        if (userTicket is null)
        {
            PrintTicket? defaultTicket = queue.DefaultPrintTicket?.Clone();
            userTicket = defaultTicket ?? new PrintTicket();
        }
        userTicket = PrinterDevMode.ApplyDriverSettings(queue.FullName, userTicket, driverSettings);
        userTicket = PrinterDevMode.ApplyMediaType(queue.FullName, userTicket, mediaType);
        userTicket = PrinterDevMode.ApplyPaper(queue.FullName, userTicket, customPaper);

        userTicket.PageOrientation = orientation == PrintOrientations.Landscape
            ? PageOrientation.Landscape
            : PageOrientation.Portrait;
        userTicket.PageBorderless = isBorderless ? PageBorderless.Borderless : PageBorderless.None;
        userTicket.CopyCount = 1;

        // Capabilities are queried for the ticket as built so far, so the offered sizes and
        // resolutions take its orientation and driver settings into account.
        PrintCapabilities capabilities = queue.GetPrintCapabilities(userTicket);
        PageMediaSize? mediaSize = FindPageMediaSize(capabilities, paperSize);
        if (mediaSize is not null)
            userTicket.PageMediaSize = mediaSize;
        PageResolution? pageResolution = FindPageResolution(capabilities, resolutionPpi);
        if (pageResolution is not null)
            userTicket.PageResolution = pageResolution;

        PrintTicket? colorManagementTicket = isColorManagementOff ? CreateColorManagementOffTicket() : null;
        // The delta ticket overrides matching features of the user ticket. The unvalidated ticket
        // is returned if validation yields none.
        return queue.MergeAndValidatePrintTicket(userTicket, colorManagementTicket).ValidatedPrintTicket ?? userTicket;
    }

    /// <summary>
    /// Converts the imageable area into left, top, right and bottom margins. Null is returned when
    /// the area or either oriented extent is missing. Negative values are clamped to zero.
    /// </summary>
    private static Thickness? GetPageMargins(PrintCapabilities? capabilities)
    {
        PageImageableArea? imageableArea = capabilities?.PageImageableArea;
        double? pageMediaWidth = capabilities?.OrientedPageMediaWidth;
        double? pageMediaHeight = capabilities?.OrientedPageMediaHeight;
        if (imageableArea is null || pageMediaWidth is null || pageMediaHeight is null)
            return null;

        // Some Windows queues report the landscape queue dimensions while returning the paper's extent once;
        // use the orientation's long edge to pair that extent with the correct physical page edge.
        bool isLandscape = pageMediaWidth > pageMediaHeight;
        // Example: media 1100 by 850, origin 30 by 20, extent 800 by 1050 matches both tests. With
        // pageWidth 850 and pageHeight 1100, the margins become left 1100-20-1050=30, top 30,
        // right 20, bottom 850-30-800=20.
        bool isLandscapeExtent = imageableArea.ExtentWidth < imageableArea.ExtentHeight;
        if (isLandscape && isLandscapeExtent)
        {
            double pageWidth = pageMediaHeight!.Value;
            double pageHeight = pageMediaWidth!.Value;
            return new Thickness(
                Math.Max(0d, pageHeight - imageableArea.OriginHeight - imageableArea.ExtentHeight),
                Math.Max(0d, imageableArea.OriginWidth),
                Math.Max(0d, imageableArea.OriginHeight),
                Math.Max(0d, pageWidth - imageableArea.OriginWidth - imageableArea.ExtentWidth));
        }

        // Example: media 850 by 1100, origin 25 by 40, extent 800 by 1020 gives left 25, top 40,
        // right 850-25-800=25, bottom 1100-40-1020=40.
        return new Thickness(
            Math.Max(0d, imageableArea.OriginWidth),
            Math.Max(0d, imageableArea.OriginHeight),
            Math.Max(0d, pageMediaWidth!.Value - imageableArea.OriginWidth - imageableArea.ExtentWidth),
            Math.Max(0d, pageMediaHeight!.Value - imageableArea.OriginHeight - imageableArea.ExtentHeight));
    }

    /// <summary>
    /// Returns the first offered size whose width and height both exist and match paperSize by
    /// PrintPageLayout.IsSamePaperSize. Null leaves the ticket's media size as it is.
    /// </summary>
    private static PageMediaSize? FindPageMediaSize(PrintCapabilities? capabilities, Size paperSize)
    {
        return capabilities?.PageMediaSizeCapability?.FirstOrDefault(mediaSize =>
            mediaSize.Width is not null && mediaSize.Height is not null && PrintPageLayout.IsSamePaperSize(
                new Size(mediaSize.Width.Value, mediaSize.Height.Value), paperSize));
    }

    /// <summary>
    /// A ppi of zero or less leaves the ticket's resolution as it is. Example: for 300 with offers
    /// 600x600, 300x300 and 360x180, the distances are 600, 0 and 180, so 300x300 is chosen. On
    /// equal distances OrderBy keeps capability order, so the first offer wins.
    /// </summary>
    private static PageResolution? FindPageResolution(PrintCapabilities? capabilities, int ppi)
    {
        if (ppi <= 0)
            return null;

        // Pick the supported resolution closest to the requested one.
        return capabilities?.PageResolutionCapability?
            .Where(resolution => resolution.X is not null && resolution.Y is not null)
            .OrderBy(resolution => Math.Abs(resolution.X!.Value - ppi) + Math.Abs(resolution.Y!.Value - ppi))
            .FirstOrDefault();
    }

    /// <summary>
    /// Builds a delta ticket with one feature, PageColorManagement, set to the option None.
    /// </summary>
    private static PrintTicket CreateColorManagementOffTicket()
    {
        var document = new XDocument(
            new XElement(
                PrintSchemaFramework + "PrintTicket",
                new XAttribute(XNamespace.Xmlns + "psf", PrintSchemaFramework),
                new XAttribute(XNamespace.Xmlns + "psk", PrintSchemaKeywords),
                new XAttribute("version", 1),
                new XElement(
                    PrintSchemaFramework + "Feature",
                    new XAttribute("name", "psk:PageColorManagement"),
                    new XElement(
                        PrintSchemaFramework + "Option",
                        new XAttribute("name", "psk:None")))));

        using var stream = new MemoryStream();
        document.Save(stream);
        // Save leaves the stream at its end, so it is rewound for the PrintTicket constructor to
        // read the XML from the start.
        stream.Position = 0;
        return new PrintTicket(stream);
    }

    /// <summary>
    /// Writes the stored settings into the HDEVMODE of pageSettings and shows the driver dialog on
    /// that same buffer for input and output. The results are read back before unlocking. Only IDOK
    /// copies the devmode into pageSettings and updates the ref arguments. The global memory and
    /// the printer handle are freed on every path.
    /// </summary>
    private static bool TryShowDocumentProperties(
        string printerName,
        PrinterSettings printerSettings,
        PageSettings pageSettings,
        ref PrinterCustomPaper? paper,
        ref bool isBorderless,
        ref byte[]? driverSettings,
        ref int mediaType)
    {
        // Prompting with the same buffer as input and output lets the dialog edit the prepared
        // devmode in place.
        const int DmOutBuffer = 2;
        const int DmInPrompt = 4;
        const int DmInBuffer = 8;
        const int IdOk = 1;

        if (!PrinterNativeMethods.OpenPrinter(printerName, out nint printerHandle, IntPtr.Zero))
            return false;

        // On a zero handle the try block below is never entered, so the printer handle is closed
        // here.
        nint devMode = InDriverLock(() => printerSettings.GetHdevmode(pageSettings));
        if (devMode == IntPtr.Zero)
        {
            PrinterNativeMethods.ClosePrinter(printerHandle);
            return false;
        }

        try
        {
            nint devModePointer = PrinterNativeMethods.GlobalLock(devMode);
            if (devModePointer == IntPtr.Zero)
                return false;

            int result;
            int resultingMediaType;
            PrinterCustomPaper? resultingPaper;
            bool? resultingBorderless;
            byte[]? resultingDriverSettings;
            try
            {
                // ref parameters cannot be captured by lambdas, so their values are copied into
                // locals first.
                byte[]? initialDriverSettings = driverSettings;
                InDriverLock(() => PrinterDevMode.TryApplyDriverSettings(devModePointer, printerName, initialDriverSettings));
                bool initialBorderless = isBorderless;
                InDriverLock(() => PrinterDevMode.TrySetBorderless(devModePointer, printerName, initialBorderless));
                PrinterDevMode.TrySetMediaType(devModePointer, mediaType);
                PrinterDevMode.TrySetPaper(devModePointer, paper);
                result = PrinterNativeMethods.DocumentProperties(
                    GetOwnerHandle(), printerHandle, printerName, devModePointer, devModePointer,
                    DmInPrompt | DmInBuffer | DmOutBuffer);
                // Read while the memory is still locked, because devModePointer is no longer valid
                // after GlobalUnlock.
                resultingMediaType = PrinterDevMode.GetMediaType(devModePointer);
                resultingPaper = PrinterDevMode.GetPaper(devModePointer);
                resultingBorderless = InDriverLock(() => PrinterDevMode.TryGetBorderless(devModePointer, printerName));
                resultingDriverSettings = PrinterDevMode.GetDriverSettings(devModePointer);
            }
            finally
            {
                PrinterNativeMethods.GlobalUnlock(devMode);
            }

            if (result < 0)
            {
                Log.Error($"Print: DocumentProperties failed for '{printerName}', error {Marshal.GetLastWin32Error()}");
                return false;
            }

            // Only IDOK accepts the edited settings; the driver leaves the DEVMODE unchanged on cancel.
            if (result != IdOk)
                return false;

            // Hold the global driver lock while applying the selected settings to the PageSettings so
            // concurrent driver calls observe a complete state.
            lock (DriverLock)
                pageSettings.SetHdevmode(devMode);

            // Only reached on IDOK, so a cancel leaves the caller's values untouched. Borderless
            // and driver settings keep their earlier values when the devmode yields null. Paper is
            // replaced even when the result is null.
            paper = resultingPaper;
            mediaType = resultingMediaType;
            isBorderless = resultingBorderless ?? isBorderless;
            driverSettings = resultingDriverSettings ?? driverSettings;

            return true;
        }
        finally
        {
            PrinterNativeMethods.GlobalFree(devMode);
            PrinterNativeMethods.ClosePrinter(printerHandle);
        }
    }

    /// <summary>
    /// Reads PageBorderless from the queue's user ticket, else its default ticket. False is
    /// returned when the queue is missing, no ticket exists, or a lookup throws.
    /// </summary>
    private static bool IsDefaultBorderless(string printerName)
    {
        bool isBorderless = false;
        try
        {
            using var server = new LocalPrintServer();
            using PrintQueueCollection queues = server.GetPrintQueues(QueueTypes);
            PrintQueue? queue = FindQueue(queues, printerName);
            PrintTicket? ticket = queue?.UserPrintTicket ?? queue?.DefaultPrintTicket;
            isBorderless = ticket?.PageBorderless == PageBorderless.Borderless;
        }
        catch (Exception ex)
        {
            Log.Error($"Print: failed to read the default borderless setting of '{printerName}'", ex);
        }

        return isBorderless;
    }

    /// <summary>
    /// A zero-timeout wait only polls whether the notification has already signaled. An invalid
    /// handle reports no change.
    /// </summary>
    private static bool HasFormsChanged(nint changeHandle)
    {
        if (changeHandle == PrinterNativeMethods.InvalidHandleValue)
            return false;

        using var waitHandle = new NativeWaitHandle(changeHandle);
        return waitHandle.WaitOne(0);
    }

    /// <summary>
    /// WaitAny returns index 0 for a Forms change and 1 when the token is cancelled, so
    /// cancellation yields false.
    /// </summary>
    private static bool WaitForFormsChange(nint changeHandle, CancellationToken token)
    {
        using var waitHandle = new NativeWaitHandle(changeHandle);
        return WaitHandle.WaitAny(new[] { waitHandle, token.WaitHandle }) == 0;
    }

    /// <summary>
    /// The active window owns the native dialogs, else the main window. Without either, a zero
    /// handle is passed.
    /// </summary>
    private static nint GetOwnerHandle()
    {
        Window? window = Application.Current?.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive)
            ?? Application.Current?.MainWindow;
        return window is null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
    }

    private static string? FindPdfPrinterName()
    {
        try
        {
            using var server = new LocalPrintServer();
            using PrintQueueCollection queues = server.GetPrintQueues(QueueTypes);
            // The first queue whose driver or queue name matches the PDF printer name wins. Null
            // means there is none or the enumeration threw.
            return queues.FirstOrDefault(IsPdfPrinter)?.FullName;
        }
        catch (Exception ex)
        {
            Log.Error("Print: failed to find the Microsoft Print to PDF queue", ex);
            return null;
        }
    }

    /// <summary>
    /// Lists the driver's sizes after IsListedPaperSize filtering, under their driver names,
    /// together with the driver's default raw kind, its default orientation and the ticket-based
    /// borderless default. The default kind is 0 when the default page settings have no paper size.
    /// An empty name, an invalid printer or an exception yields Empty.
    /// </summary>
    private static PrinterPaperCatalog GetDriverPaperCatalog(string? printerName)
    {
        if (string.IsNullOrEmpty(printerName))
            return PrinterPaperCatalog.Empty;

        try
        {
            var printerSettings = new PrinterSettings { PrinterName = printerName };
            if (!printerSettings.IsValid)
                return PrinterPaperCatalog.Empty;

            var paperSizes = printerSettings.PaperSizes.Cast<PaperSize>()
                .Where(IsListedPaperSize)
                .Select(paperSize => ToPaperSizeDescription(paperSize, paperSize.PaperName))
                .ToList();
            PageSettings defaultPageSettings = printerSettings.DefaultPageSettings;

            PrintOrientations orientation = defaultPageSettings.Landscape
                ? PrintOrientations.Landscape
                : PrintOrientations.Portrait;
            return new PrinterPaperCatalog(
                paperSizes,
                defaultPageSettings.PaperSize?.RawKind ?? 0,
                orientation,
                IsDefaultBorderless(printerName));
        }
        catch (Exception ex)
        {
            Log.Error($"Print: failed to read page media sizes of '{printerName}'", ex);
            return PrinterPaperCatalog.Empty;
        }
    }

    // DeviceCapabilities 35 returns the media type identifiers and 34 their 64-character display names.
    // Indexes in both arrays correspond; zero and unnamed entries are skipped.
    private static IReadOnlyList<KeyValuePair<int, string>> GetDriverMediaTypes(string printerName, string? portName)
    {
        const int DcMediaTypeNames = 34;
        const int DcMediaTypes = 35;
        const int MediaTypeNameLength = 64;

        int count = PrinterNativeMethods.DeviceCapabilities(printerName, portName,
            DcMediaTypes, IntPtr.Zero, IntPtr.Zero);
        int nameCount = PrinterNativeMethods.DeviceCapabilities(printerName, portName,
            DcMediaTypeNames, IntPtr.Zero, IntPtr.Zero);
        // The identifier and name arrays must be the same length, or their indexes could not be
        // paired.
        if (count <= 0 || nameCount != count)
            return Array.Empty<KeyValuePair<int, string>>();

        // Sized from the first calls. For a count of 3, this allocates 12 bytes of identifiers and
        // 3×64×2=384 bytes of names, and entry 2's name starts 256 bytes in.
        nint values = Marshal.AllocHGlobal(count * 4);
        nint names = Marshal.AllocHGlobal(count * MediaTypeNameLength * sizeof(char));
        try
        {
            int returnedCount = PrinterNativeMethods.DeviceCapabilities(printerName, portName,
                DcMediaTypes, values, IntPtr.Zero);
            int returnedNameCount = PrinterNativeMethods.DeviceCapabilities(printerName, portName,
                DcMediaTypeNames, names, IntPtr.Zero);
            // If the counts differ from the sizing calls, nothing is read, so the loop never walks
            // past the buffers allocated above.
            if (returnedCount != count || returnedNameCount != count)
                return Array.Empty<KeyValuePair<int, string>>();

            var mediaTypes = new List<KeyValuePair<int, string>>(count);
            for (int index = 0; index < count; index++)
            {
                int mediaType = Marshal.ReadInt32(values, index * 4);
                string name = ReadMediaTypeName(
                    names + (index * MediaTypeNameLength * sizeof(char)));
                // Only positive identifiers with non-blank names are kept. For a repeated
                // identifier, the first name wins.
                if (mediaType > 0 && !string.IsNullOrWhiteSpace(name) &&
                    mediaTypes.All(candidate => candidate.Key != mediaType))
                    mediaTypes.Add(KeyValuePair.Create(mediaType, name));
            }

            return mediaTypes;
        }
        finally
        {
            Marshal.FreeHGlobal(names);
            Marshal.FreeHGlobal(values);
        }
    }

    /// <summary>
    /// Reads exactly 64 UTF-16 characters, cuts at the first NUL and trims. For example, "Plain"
    /// followed by NULs yields "Plain".
    /// </summary>
    private static string ReadMediaTypeName(nint name)
    {
        string value = Marshal.PtrToStringUni(name, 64)!;
        int nullIndex = value.IndexOf('\0');
        return (nullIndex >= 0 ? value[..nullIndex] : value).Trim();
    }

    /// <summary>
    /// GetHdevmode returns a separate global copy, which is locked, read, unlocked and freed here.
    /// A zero handle or a failed lock yields media type 0.
    /// </summary>
    private static int GetDefaultMediaType(PrinterSettings printerSettings)
    {
        nint devMode = printerSettings.GetHdevmode();
        if (devMode == IntPtr.Zero)
            return 0;

        try
        {
            nint devModePointer = PrinterNativeMethods.GlobalLock(devMode);
            if (devModePointer == IntPtr.Zero)
                return 0;

            try
            {
                return PrinterDevMode.GetMediaType(devModePointer);
            }
            finally
            {
                PrinterNativeMethods.GlobalUnlock(devMode);
            }
        }
        finally
        {
            PrinterNativeMethods.GlobalFree(devMode);
        }
    }

    /// <summary>
    /// Finds the port through a fresh queue enumeration. An unknown queue or any exception yields
    /// null, and nothing is logged.
    /// </summary>
    private static string? GetQueuePortName(string printerName)
    {
        try
        {
            using var server = new LocalPrintServer();
            using PrintQueueCollection queues = server.GetPrintQueues(QueueTypes);
            return FindQueue(queues, printerName)?.QueuePort?.Name;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// The built-in sizes get translated names. The default is A4 in metric regions and Letter
    /// otherwise, with portrait orientation and no borderless default.
    /// </summary>
    private static PrinterPaperCatalog GetStandardPaperCatalog()
    {
        var paperSizes = StandardPaperSizes
            .Select(paperSize => ToPaperSizeDescription(paperSize, TranslatorExtension.Translate(paperSize.PaperName)))
            .ToList();

        PaperKind defaultKind = IsMetricRegion() ? PaperKind.A4 : PaperKind.Letter;
        return new PrinterPaperCatalog(paperSizes, (int)defaultKind, PrintOrientations.Portrait, false);
    }

    /// <summary>
    /// Appends spooler forms whose display names match no existing entry, ignoring case. When
    /// nothing is added, the same catalog instance is returned; otherwise the defaults are carried
    /// over.
    /// </summary>
    private static PrinterPaperCatalog AddUserPaperForms(PrinterPaperCatalog catalog)
    {
        var paperSizes = catalog.PaperSizes.ToList();
        foreach (PaperSizeDescription userForm in GetUserPaperForms())
        {
            if (paperSizes.All(paperSize => !string.Equals(paperSize.DisplayName, userForm.DisplayName, StringComparison.OrdinalIgnoreCase)))
                paperSizes.Add(userForm);
        }

        return paperSizes.Count == catalog.PaperSizes.Count
            ? catalog
            : new PrinterPaperCatalog(paperSizes, catalog.DefaultPaperSizeKind, catalog.DefaultOrientation, catalog.IsDefaultBorderless);
    }

    /// <summary>
    /// Keeps spooler forms with zero Flags, a non-blank name and positive dimensions. Each form
    /// gets a hashed kind and sizes converted from thousandths of a millimeter. Any exception is
    /// logged and yields an empty list.
    /// </summary>
    private static IReadOnlyList<PaperSizeDescription> GetUserPaperForms()
    {
        try
        {
            return PrinterNativeMethods.GetForms()
                .Where(form => form.Flags == 0 && !string.IsNullOrWhiteSpace(form.Name) && form.Width > 0 && form.Height > 0)
                .Select(form => new PaperSizeDescription(
                    GetUserPaperFormKind(form.Name),
                    form.Name,
                    FromThousandthsOfMillimeter(form.Width),
                    FromThousandthsOfMillimeter(form.Height)))
                .ToList();
        }
        catch (Exception ex)
        {
            Log.Error("Print: failed to enumerate user paper forms", ex);
            return Array.Empty<PaperSizeDescription>();
        }
    }

    private static int GetUserPaperFormKind(string formName)
    {
        // The PDF contract stores a raw integer, while PaperKind has no user-form member. FNV keeps the
        // custom value deterministic across runs without colliding with Microsoft's standard paper-kind
        // range; the mask additionally preserves the sign range used by the rest of the print code.
        uint hash = FnvOffsetBasis;
        // Upper-casing makes the kind independent of case, so "Label" and "LABEL" get the same
        // value.
        string normalizedName = formName.ToUpperInvariant();
        foreach (char character in normalizedName)
            hash = (hash ^ character) * FnvPrime;

        // The mask clears the top two bits of the hash and the base sets bit 30, so the result is
        // always positive and at least 0x4000_0000.
        return UserPaperFormKindBase | (int)(hash & UserPaperFormKindMask);
    }

    /// <summary>
    /// Example: 210000 thousandths of a millimeter / 25400 ≈ 8.27 inches, which is then scaled by
    /// DipsPerInch.
    /// </summary>
    private static double FromThousandthsOfMillimeter(int thousandthsOfMillimeter)
    {
        return thousandthsOfMillimeter / MicrometersPerInch * PrintPageLayout.DipsPerInch;
    }

    /// <summary>
    /// RawKind is set explicitly, so the fallback sizes report the same kind values as driver
    /// sizes.
    /// </summary>
    private static PaperSize CreatePaperSize(PaperKind kind, string name, int width, int height)
    {
        return new PaperSize(name, width, height) { RawKind = (int)kind };
    }

    private static PaperSizeDescription ToPaperSizeDescription(PaperSize paperSize, string displayName)
    {
        return new PaperSizeDescription(
            paperSize.RawKind,
            displayName,
            PrintPageLayout.FromHundredthsOfInch(paperSize.Width),
            PrintPageLayout.FromHundredthsOfInch(paperSize.Height));
    }

    /// <summary>
    /// If the current region cannot be read, the region is treated as metric, so the fallback
    /// default paper becomes A4.
    /// </summary>
    private static bool IsMetricRegion()
    {
        try
        {
            return RegionInfo.CurrentRegion.IsMetric;
        }
        catch (Exception)
        {
            return true;
        }
    }

    /// <summary>
    /// Falls back to the full name when the short queue name is blank, and to an empty string for a
    /// null queue.
    /// </summary>
    private static string GetQueueDisplayName(PrintQueue? queue)
    {
        if (queue is null)
            return string.Empty;
        if (!string.IsNullOrWhiteSpace(queue.Name))
            return queue.Name;
        return queue.FullName;
    }

    private static string? GetQueueDriverName(PrintQueue? queue)
    {
        try
        {
            return queue?.QueueDriver?.Name;
        }
        catch (Exception ex)
        {
            Log.Error($"Print: failed to read the driver name of '{queue?.FullName}'", ex);
            return null;
        }
    }

    private static string? GetDefaultQueueName(LocalPrintServer? server)
    {
        try
        {
            // Do not keep the default PrintQueue alive for the enumerated setup list.
            using PrintQueue? queue = server?.DefaultPrintQueue;
            return queue?.FullName;
        }
        catch (Exception ex)
        {
            Log.Error("Print: failed to resolve the default print queue name", ex);
            return null;
        }
    }

    /// <summary>
    /// Returns the first queue whose full name matches ignoring case. A null or empty printerName
    /// matches nothing.
    /// </summary>
    private static PrintQueue? FindQueue(PrintQueueCollection queues, string? printerName)
    {
        return queues.FirstOrDefault(printQueue => IsSameQueue(printQueue.FullName, printerName));
    }

    /// <summary>
    /// Any exception while reading the driver or queue name counts as not a PDF queue, so a single
    /// faulty queue does not end enumeration.
    /// </summary>
    private static bool IsPdfPrinter(PrintQueue queue)
    {
        try
        {
            return string.Equals(queue.QueueDriver?.Name, PdfPrinterName, StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(queue.Name, PdfPrinterName, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// An empty or null first name never matches. Otherwise names are compared without regard to
    /// case.
    /// </summary>
    private static bool IsSameQueue(string? first, string? second)
    {
        return !string.IsNullOrEmpty(first) && string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
    }
}
