// Stand-in for the PListNet property-list library: a node of one value.
namespace PListNet.Nodes
{
    public class RealNode : PNode<double>
    {
        public RealNode()
            : base(default)
        {
        }

        public RealNode(double value)
            : base(value)
        {
        }
    }
}
