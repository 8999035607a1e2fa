using System;
using System.Threading.Tasks;
using Common.Core.Interfaces;

namespace Common.Core.Document
{
    /// <summary>
    /// Tells when the loading of another document starts.
    /// </summary>
    public interface IDocumentStateReporter
    {
        /// <summary>
        /// Raised with the task that loads the document.
        /// </summary>
        event Action<Task<IImageDocument>> NewLoadStarted;
    }
}
