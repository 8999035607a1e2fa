using System.Collections.Generic;
using Common.ImageProcessing.Base.Edits;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.ImageProcessing.Layers.Edits
{
    /// <summary>
    /// One edit of a layer as the history and edits tabs show it.
    /// </summary>
    public interface IEditModel
    {
        string Id { get; }

        bool IsCurrent { get; }

        bool IsReseted { get; }

        FilterType FilterType { get; }

        IReadOnlyCollection<PrettyName> PrettyNames { get; }

        bool HasMask { get; }

        /// <summary>
        /// True for the edits that develop a raw image.
        /// </summary>
        bool IsRaw { get; }

        bool IsLocked { get; }
    }
}
