using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the account service's news, with the program's launch number.
    /// </summary>
    public class ShowEvderiaNews : PubSubEvent<int>
    {
    }
}
