/*
 * Pairs a printer name with its recommended profiles; both are stored as passed, so a null list
 * stays null.
 */
using System.Collections.Generic;

namespace Luminar.UI.DataModels.Print;

public class RecommendedPrinterProfiles
{
    public string PrinterName { get; }
    public IReadOnlyList<RecommendedIccProfileDescription> Profiles { get; }

    public RecommendedPrinterProfiles(string printerName, IReadOnlyList<RecommendedIccProfileDescription> profiles)
    {
        PrinterName = printerName;
        Profiles = profiles;
    }
}
