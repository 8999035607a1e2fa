/*
 * Groups the event that publishes the new RAW and JPEG pair display option, so its listeners can
 * follow the change.
 */
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Mediators
{
    public class RawJpgPairEventsGroup
    {
        /// <summary>
        /// Carries how RAW+JPEG pairs are now shown.
        /// </summary>
        public IEventMediatorEvent<RawJpgPairDisplayOptions> RawJpgPairDisplayOptionChanged { get; }

        public RawJpgPairEventsGroup()
        {
            // The property has no setter, so this one event object lasts as long as the group.
            RawJpgPairDisplayOptionChanged = new EventMediatorEvent<RawJpgPairDisplayOptions>();
        }
    }
}
