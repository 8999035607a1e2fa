using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// Asks for a luminosity mask on the layer with the given id.
    /// </summary>
    public class CreateLuminosityMaskEvent : PubSubEvent<uint>
    {
    }
}
