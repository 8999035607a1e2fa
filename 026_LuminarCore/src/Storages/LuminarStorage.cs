/*
 * Holds the current image document. SetCurrentImageDocument swaps in the new one atomically with
 * Interlocked.Exchange and returns the previous one, which is null if none was set.
 */
using System.Threading;
using Luminar.Core.Documents;

namespace Luminar.Core.Storages
{
    public class LuminarStorage
    {
        private ILuminarImageDocument _currentDocument;

        public ILuminarImageDocument CurrentImageDocument => _currentDocument;

        internal ILuminarImageDocument SetCurrentImageDocument(ILuminarImageDocument document)
        {
            return Interlocked.Exchange(ref _currentDocument, document);
        }
    }
}
