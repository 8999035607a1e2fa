using System.Drawing;
using System.Threading;
using Common.Infrastructure.Enums;
using MiplWrapper;
using PListNet.Nodes;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// What reading a document needs from its kind of document: how filters, effects and optional
    /// data are named in its files, how images are loaded and the canvas size.
    /// </summary>
    public interface IDeserializeSpecific<T> where T : IImageDocument
    {
        FilterType DeserializeFilterIdentifier(string filterIdentifier);

        DictionaryNode GetEffectsListNode(ArrayNode arrayNode, string effectName, bool isEffectRawSpecific);

        string DeserializeEffectOptionalData(ICacheManager cacheManager, string optionalData);

        IMiplImage LoadImage(string fileName, CancellationToken cancellationToken, long loaderId = -1);

        Size GetCanvasSize();
    }
}
