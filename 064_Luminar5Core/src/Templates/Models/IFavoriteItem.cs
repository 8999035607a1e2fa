/*
 * A favorite flag with a setter method and an event that carries a bool.
 */
namespace Luminar5.Core.Templates.Models;

public interface IFavoriteItem
{
    event Action<bool> IsFavoriteChanged;

    bool IsFavorite { get; }

    void SetFavorite(bool isFavorite);
}
