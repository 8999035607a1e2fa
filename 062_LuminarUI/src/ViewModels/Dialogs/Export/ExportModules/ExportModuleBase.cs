/*
 * Abstract base for export modules, each of which writes its settings into an ExportParameters
 * object.
 */
using Common.Files.Export;
using Common.MVVM;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportModules;

public abstract class ExportModuleBase : ObservableItem
{
    public abstract void ApplyToParameters(ExportParameters parameters);
}
