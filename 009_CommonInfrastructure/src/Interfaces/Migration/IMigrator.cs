using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Migration;

namespace Common.Infrastructure.Interfaces.Migration
{
    /// <summary>
    /// Carries settings, presets and catalogs over from the previous version of the program.
    /// </summary>
    public interface IMigrator
    {
        bool HasMigrationOccurred { get; }

        void MigrateSettings();

        /// <summary>
        /// Carries the previous version's presets over on the first launch.
        /// </summary>
        void MigrateResources();

        /// <summary>
        /// Migrates the catalog the previous version used last, asking the user through the
        /// start-up dialog.
        /// </summary>
        Task<MigrationResult> MigrateInitialCatalogAsync();

        /// <summary>
        /// Migrates the catalog at oldPath, asking the user through the open-catalog dialog.
        /// </summary>
        Task<MigrationResult> MigrateCatalogAsync(string oldPath);
    }
}
