using System;
using System.Threading.Tasks;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Prism.Events;

namespace Common.Core.Document
{
    /// <summary>
    /// One object behind both IDocumentStateWriter and IDocumentStateReporter, so that the tools
    /// that listen hear what the loading side tells. The current document is the one last made
    /// current (NewDocumentCreated); null while none is.
    /// </summary>
    public class DocumentStateSynchronizer : IDocumentStateWriter, IDocumentStateReporter
    {
        private volatile IImageDocument _document;

        public DocumentStateSynchronizer(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<NewDocumentCreated>()
                .Subscribe(document => _document = document, ThreadOption.PublisherThread, true);
        }

        public event Action<Task<IImageDocument>> NewLoadStarted;

        public Task<IImageDocument> GetDocumentAsync() => Task.FromResult(_document);
    }
}
