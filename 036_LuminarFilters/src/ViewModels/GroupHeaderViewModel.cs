/*
 * Group header item that shows the translated form of the given header key.
 */
using Luminar.Filters.ViewModels.Base;
using Common.Localizer.Helpers;

namespace Luminar.Filters.ViewModels
{
    public class GroupHeaderViewModel : BaseFilterItem
    {
        public string Header { get; }

        public GroupHeaderViewModel(string header)
        {
            Header = header.Translate();
        }
    }
}
