using System.IO;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Settings.Trace;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Logics
{
    /// <summary>
    /// The catalogue the program opens at start: the last one opened; on the first start a new one
    /// in the default folder; when the last one is gone, the one the user creates or chooses
    /// instead (null when they quit).
    /// </summary>
    public class CatalogPathCreator : ICatalogPathCreator
    {
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly ICatalogDialog _catalogDialog;

        public CatalogPathCreator(IDAMPathsProvider pathsProvider, IDebugSettingsProvider debugSettingsProvider,
            ICatalogDialog catalogDialog, IApplicationInfo applicationInfo)
        {
            _pathsProvider = pathsProvider;
            _catalogDialog = catalogDialog;
        }

        public Task<string> CreateAsync()
        {
            var lastCatalogPath = SettingsProvider.DAMSettings.LastCatalogPath;
            if (string.IsNullOrEmpty(lastCatalogPath))
            {
                return Task.FromResult(_pathsProvider.CreateDefaultDBCatalogFilePath(null));
            }

            return Task.FromResult(File.Exists(lastCatalogPath)
                ? lastCatalogPath
                : _catalogDialog.ShowCatalogWasNotFoundDialog(lastCatalogPath));
        }
    }
}
