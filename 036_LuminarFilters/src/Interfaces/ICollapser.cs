/*
 * Declares an async operation that collapses the previously expanded item when another item
 * becomes expanded.
 */
using Common.Infrastructure.Interfaces.Instruments;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using System.Threading.Tasks;

namespace Luminar.Filters.Interfaces
{
    public interface ICollapser
    {
        Task CollapseLastExpandedAsync(ICollapsible currentExpanded);
    }
}
