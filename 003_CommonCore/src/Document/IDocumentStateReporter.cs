using System;
using System.Threading.Tasks;
using Common.Core.Interfaces;

namespace Common.Core.Document
{
    /// <summary>
    /// Tells when the loading of another document starts, and gives the current document.
    /// </summary>
    public interface IDocumentStateReporter
    {
        /// <summary>
        /// Raised with the task that loads the document.
        /// </summary>
        event Action<Task<IImageDocument>> NewLoadStarted;

        /// <summary>
        /// The current document; null when none is open.
        /// </summary>
        Task<IImageDocument> GetDocumentAsync();
    }
}
