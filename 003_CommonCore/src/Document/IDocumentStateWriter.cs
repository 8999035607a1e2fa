namespace Common.Core.Document
{
    /// <summary>
    /// The writing side of the document state that IDocumentStateReporter reports.
    /// </summary>
    public interface IDocumentStateWriter
    {
    }
}
