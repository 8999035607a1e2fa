using System;
using Common.Infrastructure.Enums;
using PListNet.Nodes;

namespace Common.Core.DataModels.History
{
    /// <summary>
    /// One layer of a history snapshot: its stored node, texture, mask and identity.
    /// </summary>
    public class HistoryLayerInfo
    {
        public DictionaryNode Node { get; set; }

        public string TexturePath { get; set; }

        public string HistoryTextureName { get; set; }

        public LayerTypeEnum LayerType { get; set; }

        public Guid MaskGuid { get; set; }

        public Guid ID { get; set; }

        public Guid State { get; set; }

        public bool IsHidden => Node != null && Node.TryGetValue("Hidden", out var hidden) && hidden is BooleanNode { Value: true };
    }
}
