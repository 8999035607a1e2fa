// Stand-in for the PListNet property-list library: a node of one value.
namespace PListNet.Nodes
{
    public class StringNode : PNode<string>
    {
        public StringNode()
            : base(default)
        {
        }

        public StringNode(string value)
            : base(value)
        {
        }
    }
}
