/*
 * Abstract observable base type that adds no members to ObservableItem.
 */
using Common.MVVM;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportModules;

public abstract class SignatureTileViewModel : ObservableItem
{
}
