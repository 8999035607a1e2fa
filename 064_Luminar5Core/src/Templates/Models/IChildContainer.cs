/*
 * A parent of suggested items, with read-only children that are added in bulk and removed one at a
 * time.
 */
namespace Luminar5.Core.Templates.Models;

public interface IChildContainer<TChild> where TChild : ISuggestedItem
{
    IReadOnlyCollection<TChild> Children { get; }

    void AddChildren(IEnumerable<TChild> children);

    void RemoveChild(TChild child);
}
