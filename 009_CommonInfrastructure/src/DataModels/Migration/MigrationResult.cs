using Common.Infrastructure.Enums.Migration;

namespace Common.Infrastructure.DataModels.Migration
{
    /// <summary>
    /// The outcome of a migration step and, when a catalog was carried over, the path it now has.
    /// </summary>
    public class MigrationResult
    {
        public MigrationResult(MigrationStatus status, string newCatalogPath = null)
        {
            Status = status;
            NewCatalogPath = newCatalogPath;
        }

        public MigrationStatus Status { get; }

        public string NewCatalogPath { get; }
    }
}
