// Stand-in for the PListNet property-list library: a node of one value.
namespace PListNet.Nodes
{
    public class DataNode : PNode<byte[]>
    {
        public DataNode()
            : base(default)
        {
        }

        public DataNode(byte[] value)
            : base(value)
        {
        }
    }
}
