namespace Luminar.UI.ViewModels.Dialogs.Print.PrintModules;

/// <summary>
/// The groups of the colour profile list: the primary choices, the ICC profiles, the recommended
/// profiles and the actions.
/// </summary>
public enum ColorProfileGroups
{
    Primary,
    Profiles,
    Recommended,
    Actions
}
