namespace Common.Core.Interfaces
{
    /// <summary>
    /// Told when a document changed, so that what is bound to the document can follow it.
    /// </summary>
    public interface IBindManager
    {
        /// <summary>
        /// A null guid means the current document.
        /// </summary>
        void DocumentUpdated(string guid = null);
    }
}
