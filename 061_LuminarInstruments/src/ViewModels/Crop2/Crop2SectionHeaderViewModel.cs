/*
 * A filter-panel item that shows a section header, translated once when it is created.
 */
using Common.Localizer.Helpers;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Instruments.ViewModels.Crop2;

public class Crop2SectionHeaderViewModel : BaseFilterItem
{
    public string Header { get; }

    public Crop2SectionHeaderViewModel(string header)
    {
        Header = header.Translate();
    }
}
