using Prism.Events;

namespace Common.Infrastructure.Logics.EventContainer
{
    /// <summary>
    /// The one event aggregator of the program, for classes that are not created by the container.
    /// The container hands the same aggregator to the classes it creates.
    /// </summary>
    public static class EventInstance
    {
        public static IEventAggregator EventAggregator { get; } = new EventAggregator();
    }
}
