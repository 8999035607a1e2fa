/*
 * Describes one edit: an Id from IIdentifierItem, a name, four status flags and its effect-name
 * pairs.
 */
using System.Collections.Generic;

namespace Common.ImageProcessing.Base.Edits;

public interface IEdit : IIdentifierItem
{
    string Name { get; }

    bool IsCurrent { get; }

    bool HasMask { get; }

    bool IsReseted { get; }

    bool IsLocked { get; }

    IReadOnlyCollection<PrettyName> PrettyNames { get; }
}
