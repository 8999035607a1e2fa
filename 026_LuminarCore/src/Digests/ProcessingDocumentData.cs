namespace Luminar.Core.Digests
{
    /// <summary>
    /// The processing data that an open document carries; one is made with each document.
    /// </summary>
    public class ProcessingDocumentData
    {
    }
}
