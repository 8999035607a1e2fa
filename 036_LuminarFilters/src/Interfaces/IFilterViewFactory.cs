using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// Makes the views of the filters' and tools' panels, and the view models of the tools that
    /// are no filter. Declared here, where the panel and edit types are seen, in the namespace its
    /// users import.
    /// </summary>
    public interface IFilterViewFactory
    {
        IFilterView GetFilterView(IInstrument viewModel, bool isCopy = false);

        IEditFilterView GetEditView(IInstrument viewModel, bool isRaw, string editId);

        IInstrument CreateToolViewModel(IEditModel editModel, IInstrumentCollapser collapser, IEditsManager editManager);

        IInstrument CreateEraseCloneToolViewModel(FilterType filterType, IInstrumentCollapser collapser, IEditsManager editManager);
    }
}
