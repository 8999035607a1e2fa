using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Migration;

namespace Common.Infrastructure.Interfaces.Migration
{
    /// <summary>
    /// The dialogs a catalog migration shows: confirm (with the folder chosen for the copy),
    /// progress, success and failure.
    /// </summary>
    public interface IMigrationDialog
    {
        Task<MigrationResult> ShowConfirmMigrationAsync(string oldFolderPath);

        Task ShowProgressAsync(Task migrateTask);

        Task ShowMigrationSuccessAsync(string catalogFilePath);

        Task<MigrationResult> ShowMigrationFailedAsync();
    }
}
