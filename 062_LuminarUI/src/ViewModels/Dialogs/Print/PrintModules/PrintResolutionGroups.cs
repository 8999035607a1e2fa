namespace Luminar.UI.ViewModels.Dialogs.Print.PrintModules;

/// <summary>
/// The groups of the print resolution list: the Auto choice and the fixed ppi values.
/// </summary>
public enum PrintResolutionGroups
{
    Auto,
    Values
}
