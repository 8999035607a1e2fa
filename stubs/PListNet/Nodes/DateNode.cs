// Stand-in for the PListNet property-list library: a node of one value.
namespace PListNet.Nodes
{
    public class DateNode : PNode<System.DateTime>
    {
        public DateNode()
            : base(default)
        {
        }

        public DateNode(System.DateTime value)
            : base(value)
        {
        }
    }
}
