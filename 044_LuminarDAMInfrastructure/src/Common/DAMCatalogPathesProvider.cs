/*
 * Stores whichever catalog file path was last set, unchecked, and derives its containing folder on
 * request.
 */
using Luminar.DAM.Infrastructure.Interfaces;
using System.IO;

namespace Luminar.DAM.Infrastructure.Common
{
    public class DAMCatalogPathesProvider : IDAMCatalogPathesProvider
    {
        #region Implementation of IDAMCatalogPathesProvider

        public string CurrentCatalogFilePath { get; private set; }

        public void SetCatalogFilePath(string catalogFilePath)
        {
            this.CurrentCatalogFilePath = catalogFilePath;
        }

        public string GetCurrentCatalogFolderPath()
        {
            // Before any path is set, or after setting null or empty, the folder is an empty
            // string.
            if (!string.IsNullOrEmpty(this.CurrentCatalogFilePath))
                return Path.GetDirectoryName(this.CurrentCatalogFilePath);

            return string.Empty;
        }
        #endregion
    }
}
