using Prism.Events;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Holds the one event aggregator of the program, for classes that are not created by the
    /// container. The container hands the same aggregator to the classes it creates.
    /// </summary>
    public class EventContainer
    {
        private EventContainer()
        {
        }

        public static EventContainer EventInstance { get; } = new EventContainer();

        public IEventAggregator EventAggregator { get; } = new EventAggregator();
    }
}
