/*
 * Represents one print resolution choice, either an automatic entry or a fixed pixels-per-inch
 * value, each placed in its own group.
 */
using Common.Localizer.Helpers;

namespace Luminar.UI.ViewModels.Dialogs.Print.PrintModules;

public class PrintResolutionItemViewModel
{
    public int Ppi { get; }

    public string DisplayName { get; }

    public PrintResolutionGroups Group { get; }

    /// <summary>
    /// Zero ppi marks the automatic entry, so an item from CreateValue(0) would also read as auto.
    /// </summary>
    public bool IsAuto => Ppi == 0;

    private PrintResolutionItemViewModel(int ppi, string displayName, PrintResolutionGroups group)
    {
        Ppi = ppi;
        DisplayName = displayName;
        Group = group;
    }

    public static PrintResolutionItemViewModel CreateAuto()
    {
        return new PrintResolutionItemViewModel(0, "Auto".Translate(), PrintResolutionGroups.Auto);
    }

    public static PrintResolutionItemViewModel CreateValue(int ppi)
    {
        return new PrintResolutionItemViewModel(ppi, $"{ppi} ppi", PrintResolutionGroups.Values);
    }
}
