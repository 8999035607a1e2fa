namespace Luminar.UI.ViewModels.Dialogs.Export.ExportModules;

/// <summary>
/// Placeholder section with no state yet.
/// </summary>
public class FrameSectionViewModel
{
    public FrameSectionViewModel()
    {
    }
}
