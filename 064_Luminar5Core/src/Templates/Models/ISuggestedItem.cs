/*
 * Anything that can be suggested exposes a read-only collection of tags.
 */
namespace Luminar5.Core.Templates.Models;

public interface ISuggestedItem
    {
        IReadOnlyCollection<string> Tags { get; }
    }
