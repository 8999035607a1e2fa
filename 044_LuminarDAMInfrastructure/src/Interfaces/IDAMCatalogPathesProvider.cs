/*
 * Contract for setting the current catalog file path and reading its folder.
 */
namespace Luminar.DAM.Infrastructure.Interfaces
{
    public interface IDAMCatalogPathesProvider
    {
        string CurrentCatalogFilePath { get; }

        string GetCurrentCatalogFolderPath();

        void SetCatalogFilePath(string catalogFilePath);
    }
}
