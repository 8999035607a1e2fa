// Stand-in for Prism.Events (not served by any registry here): the thread a subscriber is called on.
namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
