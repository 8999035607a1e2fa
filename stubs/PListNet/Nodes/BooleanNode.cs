// Stand-in for the PListNet property-list library: a node of one value.
namespace PListNet.Nodes
{
    public class BooleanNode : PNode<bool>
    {
        public BooleanNode()
            : base(default)
        {
        }

        public BooleanNode(bool value)
            : base(value)
        {
        }
    }
}
