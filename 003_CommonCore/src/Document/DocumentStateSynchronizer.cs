using System;
using System.Threading.Tasks;
using Common.Core.Interfaces;

namespace Common.Core.Document
{
    /// <summary>
    /// One object behind both IDocumentStateWriter and IDocumentStateReporter, so that the tools
    /// that listen hear what the loading side tells.
    /// </summary>
    public class DocumentStateSynchronizer : IDocumentStateWriter, IDocumentStateReporter
    {
        public event Action<Task<IImageDocument>> NewLoadStarted;
    }
}
