/*
 * Adds Luminar-specific entries while a document is serialized. When asked, it writes the first
 * layer's serialized image cache name under the original-image key and keeps the raw name in
 * CachedFilesNames. It also maps filter types to their stored identifiers.
 */
namespace Luminar.Core.Documents
{
    using System.Collections.Generic;
    using System.Linq;
    using Common.Core.Interfaces;
    using Common.Core.Storages;
    using PListNet.Nodes;

    public class LuminarSerializeSpecific : ISerializeSpecific
    {
        #region Fields

        private ILuminarImageDocument _document;

        #endregion

        #region Properties

        public List<string> CachedFilesNames { get; private set; }

        #endregion

        #region Constructors

        public LuminarSerializeSpecific(IImageDocument document)
        {
            // The as cast yields null for a document that is not an ILuminarImageDocument; only
            // the original-image path reads this field.
            _document = document as ILuminarImageDocument;
            Init();
        }

        #endregion

        #region Methods

        public void AdditionData(DictionaryNode node, bool saveOriginalImage = true)
        {
            if (saveOriginalImage)
            {
                node.Add("MPOriginalImagePath", SerializeOriginalImage());
            }
        }

        public string SerializeFilterIdentifier(Common.Infrastructure.Enums.Filters filterType)
        {
            return FilterNamesCollection.ToString(filterType);
        }

        private void Init()
        {
            CachedFilesNames = new List<string>();
        }

        private StringNode SerializeOriginalImage()
        {
            // First throws on an empty layer list, so the document must hold at least one layer
            // when the original image is saved.
            var layer = _document.Layers.First();
            // The list is only appended to, so repeated saves through one instance collect
            // duplicate names.
            CachedFilesNames.Add(layer.CacheNameImageFile);
            return new StringNode(_document.CacheManager.SerializeCacheName(layer.CacheNameImageFile));
        }

        #endregion
    }
}
