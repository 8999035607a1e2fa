// Stand-in for the native engine: the marshalling context types the wrapper's interop nodes use.

namespace msclr.interop
{
    public class context_node_base
    {
    }

    namespace details
    {
        public struct cub { }
    }
}
