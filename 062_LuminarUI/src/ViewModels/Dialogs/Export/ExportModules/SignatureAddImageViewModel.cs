/*
 * Declares a signature tile type with no members beyond its base.
 */
namespace Luminar.UI.ViewModels.Dialogs.Export.ExportModules;

public class SignatureAddImageViewModel : SignatureTileViewModel
{
    public SignatureAddImageViewModel()
    {
    }
}
