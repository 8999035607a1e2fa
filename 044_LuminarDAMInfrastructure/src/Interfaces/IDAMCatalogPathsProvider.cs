/*
 * Declares access to the current catalog file and folder paths, cache and app resource folders,
 * and a setter that replaces the catalog file path.
 */
namespace Luminar.DAM.Infrastructure.Interfaces;

public interface IDAMCatalogPathsProvider
{
	string CurrentCatalogFilePath { get; }
	string GetCurrentCatalogFolderPath();
	bool TryGetCurrentCatalogFolderPath(out string catalogPath);
	void SetCatalogFilePath(string catalogFilePath);
	string GetCacheFolderPath();
	string GetCacheResourcesFolderPath();
	string GetAppResourcePath();
}
