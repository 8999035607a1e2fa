using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Managers.Nodes
{
    /// <summary>
    /// Shows a node among the shortcuts or hides it there, in the catalogue too.
    /// </summary>
    public class FavoriteShortcutsManager
    {
        private readonly IDBManager _dbManager;

        public FavoriteShortcutsManager(IDBManager dbManager)
        {
            _dbManager = dbManager;
        }

        public void SetIsVisible(DBFavoriteAliasWrapper alias, bool isVisible)
        {
            if (alias == null || alias.IsFavorite == isVisible)
            {
                return;
            }
            alias.IsFavorite = isVisible;
            _dbManager.SetFavorite(alias);
        }
    }
}
