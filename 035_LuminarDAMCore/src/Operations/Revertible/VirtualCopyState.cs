namespace Luminar.DAM.Core.Operations.Revertible
{
    /// <summary>
    /// Denotes current image state.
    /// </summary>
    public enum VirtualCopyState
    {
        /// <summary>
        /// The state is ImageId(state is 0)
        /// </summary>
        Source,

        /// <summary>
        /// The state is VirtualCopyId(state is 1)
        /// </summary>
        Created
    }
}
