/*
 * Observable base for export formats that copy their settings to and from export parameters; both
 * support flags are true unless overridden.
 */
using Common.Files.Export;
using Common.MVVM;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;

public abstract class ExportFormatBase : ObservableItem
{
    public abstract void Apply(ExportParameters p);
    public abstract void Restore(ExportParameters p);

    public virtual bool SupportsPostProcessing => true;
    public virtual bool SupportsResolution => true;
}
