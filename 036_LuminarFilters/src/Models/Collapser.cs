/*
 * Keeps at most one collapsible item expanded by remembering the last one passed in and collapsing
 * it when a different one arrives.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces.Instruments;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.Filters.Interfaces;
using System.Threading.Tasks;

namespace Luminar.Filters.Models
{
    public class Collapser : ICollapser
    {
        private ICollapsible _current;

        public async Task CollapseLastExpandedAsync(ICollapsible currentExpanded)
        {
            // Passing the same item again does nothing; passing null collapses the current item
            // and clears it.
            if (_current != currentExpanded)
            {
                await CollapseCurrentAsync().FreeContext();
                _current = currentExpanded;
            }
        }

        private async Task CollapseCurrentAsync()
        {
            if (_current != null)
            {
                await _current.CollapseAsync().FreeContext();
            }
        }
    }
}
