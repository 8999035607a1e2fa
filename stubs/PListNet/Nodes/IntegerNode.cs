// Stand-in for the PListNet property-list library: a node of one value.
namespace PListNet.Nodes
{
    public class IntegerNode : PNode<long>
    {
        public IntegerNode()
            : base(default)
        {
        }

        public IntegerNode(long value)
            : base(value)
        {
        }
    }
}
