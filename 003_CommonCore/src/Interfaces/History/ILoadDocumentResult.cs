using System;
using Common.Core.Interfaces;

namespace Common.Core.Interfaces.History
{
    /// <summary>
    /// The outcome of loading a document: its error, if any, and the loaded document.
    /// </summary>
    public interface ILoadDocumentResult<T> : IHistoryParseResult where T : IImageDocument
    {
        T Document { get; }

        Exception Exception { get; set; }
    }
}
