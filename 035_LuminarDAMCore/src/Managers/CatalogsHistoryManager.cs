/*
 * AddCatalog keeps the catalogue history as a most-recent-first list of at most ten paths and
 * saves it through the settings on every call.
 */
using System;
using System.Linq;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.Settings;
using Prism.Events;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The catalogues opened, the last first, kept in the settings.
    /// </summary>
    public class CatalogsHistoryManager
    {
        private const int MaxCatalogsCount = 10;

        private readonly IDAMSettings _damSettings;

        public CatalogsHistoryManager(IDAMSettings damSettings, IEventAggregator eventAggregator)
        {
            _damSettings = damSettings;
        }

        public void AddCatalog(string catalogFilePath)
        {
            if (string.IsNullOrEmpty(catalogFilePath) || _damSettings == null)
            {
                return;
            }
            // Matching ignores case, so reopening a path replaces its old entry: history [B, A, C]
            // plus a gives [a, B, C], and once ten are kept the oldest drops off.
            _damSettings.SaveCatalogsHistory(_damSettings.CatalogsHistory.OrEmptyIfNull()
                .Where(x => !string.Equals(x, catalogFilePath, StringComparison.OrdinalIgnoreCase))
                .Prepend(catalogFilePath)
                .Take(MaxCatalogsCount)
                .ToList());
        }
    }
}
