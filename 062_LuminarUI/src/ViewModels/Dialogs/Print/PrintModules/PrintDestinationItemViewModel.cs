/*
 * Describes one print destination, either a physical printer or a save-as-file target, and is
 * created only through the static factories. Printers carry their name and driver with an empty
 * group. File targets have empty printer fields, translated labels and one shared translated group
 * name.
 */
using Common.Infrastructure.DataModels.Print.Enums;
using Common.Localizer.Helpers;
using Luminar.UI.DataModels.Print;

namespace Luminar.UI.ViewModels.Dialogs.Print.PrintModules;

public class PrintDestinationItemViewModel
{
    /// <summary>
    /// Used as the source text for the translated group label of file destinations.
    /// </summary>
    private const string SaveAsFileGroupName = "Save as File";
    public PrintDestinations Destination { get; }
    public string PrinterName { get; }
    public string DriverName { get; }
    public string DisplayName { get; }
    public string GroupName { get; }
    /// <summary>
    /// True only for printer destinations; both file targets return false.
    /// </summary>
    public bool IsPrinter => Destination == PrintDestinations.Printer;

    private PrintDestinationItemViewModel(PrintDestinations destination, string printerName, string driverName, string displayName, string groupName)
    {
        Destination = destination;
        PrinterName = printerName;
        DriverName = driverName;
        DisplayName = displayName;
        GroupName = groupName;
    }

    public static PrintDestinationItemViewModel CreatePrinter(PrinterDescription printer)
    {
        if (printer == null)
        {
            // A null printer yields null instead of an item, so callers must handle that case.
            return null;
        }

        return new PrintDestinationItemViewModel(PrintDestinations.Printer, printer.Name, printer.DriverName, printer.DisplayName, string.Empty);
    }

    public static PrintDestinationItemViewModel CreatePdfFile()
    {
        return new PrintDestinationItemViewModel(
            PrintDestinations.PdfFile,
            string.Empty,
            string.Empty,
            "PDF File".Translate(),
            SaveAsFileGroupName.Translate());
    }

    public static PrintDestinationItemViewModel CreateJpegFile()
    {
        return new PrintDestinationItemViewModel(
            PrintDestinations.JpegFile,
            string.Empty,
            string.Empty,
            "JPEG File".Translate(),
            SaveAsFileGroupName.Translate());
    }
}
