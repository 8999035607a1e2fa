/*
 * Tracks the one expanded collapsible, so that expanding another one first collapses it. The async
 * path awaits the collapse with IsBusy set, while the fast path collapses at once and forgets the
 * item.
 */
using System;
using System.Threading.Tasks;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Instruments;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.Models
{
    public class InstrumentCollapser : IInstrumentCollapser, ICurrentInstrumentStorage
    {
        public event Action CollapseStarted;

        private ICollapsible _current;
        private bool _isBusy;

        public bool IsBusy => _isBusy;

        /// <summary>
        /// Null unless the current item is a CollapsibleViewModel.
        /// </summary>
        public IInstrumentModel CurrentInstrument => (_current as CollapsibleViewModel)?.InstrumentModel;

        public async Task CollapseLastExpandedAsync(ICollapsible currentExpanded)
        {
            // Expanding the item that is already current does nothing.
            if (_current == currentExpanded)
            {
                return;
            }

            _isBusy = true;
            await CollapseCurrentAsync();
            // The new item becomes current only after the previous one has finished collapsing.
            _current = currentExpanded;
            _isBusy = false;
        }

        public void FastCollapseLastExpanded()
        {
            CollapseCurrent();
            _current = null;
        }

        private async Task CollapseCurrentAsync()
        {
            if (_current != null)
            {
                await _current.CollapseAsync();
            }
        }

        private void CollapseCurrent()
        {
            _current?.FastCollapse();
        }

        void IInstrumentCollapser.ResetCurrent()
        {
            // Forgets the current item without collapsing it.
            _current = null;
        }

        void IInstrumentCollapser.StartCollapse()
        {
            CollapseStarted?.Invoke();
        }
    }
}
