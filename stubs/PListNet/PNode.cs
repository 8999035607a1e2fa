// Stand-in for the PListNet property-list library: the base of its nodes.
namespace PListNet
{
    /// <summary>
    /// A node of a property list.
    /// </summary>
    public abstract class PNode
    {
    }

    /// <summary>
    /// A node that holds one value.
    /// </summary>
    public abstract class PNode<T> : PNode
    {
        public T Value { get; set; }

        protected PNode(T value)
        {
            Value = value;
        }
    }
}
