/*
 * Holds one gallery event, an int-valued mediator for the multi-select count, created in the
 * constructor and exposed get-only.
 */
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators;

namespace Luminar.DAM.Core.Mediators
{
    public class GalleryEventsGroup
    {
        public IEventMediatorEvent<int> MultiSelectCountChanged { get; }
        public GalleryEventsGroup()
        {
            MultiSelectCountChanged = new EventMediatorEvent<int>();
        }
    }
}
