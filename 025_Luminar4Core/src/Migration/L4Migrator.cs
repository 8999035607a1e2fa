/*
 * Moves a previous-version install's state into the current version's locations: state and loader
 * settings, recent LUT files, user and extra presets, and a catalog database folder.
 * MigrateSettings works only when the current settings do not yet exist and the old ones do, and
 * then it copies presets too. Catalog migration checks the database major version, asks the user
 * through an IMigrationDialog, copies the folder on a background task while the dialog shows
 * progress, and then stamps the copied database. MigrateInitialCatalogAsync reads the last catalog
 * path from settings and writes the outcome back. It also sets HasMigrationOccurred.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Core.Extensions;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums.Migration;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Logics.Loggers;
using Common.Settings;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar4.Core.Providers;
using Unity;

namespace Luminar4.Core.Migration
{
  public class L4Migrator : IMigrator
  {
    /// <summary>
    /// Used by the injection constructor to build the paths provider for the old install.
    /// </summary>
    public const string OldProductName = "Luminar 3";
    private const int OldMajorVersion = 3;
    /// <summary>
    /// A major version of -1 is reported as Failed straight away, with no dialog shown.
    /// </summary>
    private const int CorruptedDBVersion = -1;

    private readonly IDAMSettings _settings;
    private readonly IDAMPathsProvider _pathsProvider;
    /// <summary>
    /// Locations of the previous install; every copy reads from here.
    /// </summary>
    private readonly IDAMPathsProvider _oldPathsProvider;
    private readonly IDBManager _dbManager;

    private ICommonSettings _commonSettings;
    private readonly IApplicationInfo _applicationInfo;

    /// <summary>
    /// Set only by MigrateInitialCatalogAsync, and only on a Success result.
    /// </summary>
    private bool _hasMigrationOccurred;
    public bool HasMigrationOccurred => _hasMigrationOccurred;

    public L4Migrator(
      IDAMSettings stateSettings,
      IDAMPathsProvider pathsProvider,
      IDAMPathsProvider oldPathsProvider,
      IDBManager dbManager,
      ICommonSettings commonSettings,
      IApplicationInfo applicationInfo)
    {
      _settings = stateSettings;
      _pathsProvider = pathsProvider;
      _oldPathsProvider = oldPathsProvider;
      _dbManager = dbManager;

      _commonSettings = commonSettings;
      _applicationInfo = applicationInfo;
    }
    /// <summary>
    /// The container picks this constructor, which builds the old paths provider from
    /// OldProductName.
    /// </summary>
    [InjectionConstructor]
    public L4Migrator(
      IDAMSettings stateSettings,
      IDAMPathsProvider pathsProvider,
      IDBManager dbManager,
      ICommonSettings commonSettings,
      IApplicationInfo applicationInfo)
      : this(stateSettings, pathsProvider, new L4PathsProvider(OldProductName), dbManager, commonSettings, applicationInfo)
    {
    }

    public void MigrateSettings()
    {
      // Existing current settings block the whole migration, so anything already saved for this
      // version is never overwritten.
      if (!_settings.IsExist())
      {
        var oldSettings = new DAMStateSettings(_oldPathsProvider);
        if (oldSettings.IsExist())
        {
          MigrateSettings(oldSettings);
          MigrateUserPresets();
          MigrateExtraPresets();
        }
      }
    }

    /// <summary>
    /// The presets come over with the settings (MigrateSettings), so nothing is left to do here.
    /// </summary>
    public void MigrateResources()
    {
    }

    public Task<MigrationResult> MigrateInitialCatalogAsync()
    {
      // Resolves the dialog registered under the Tesseract name; the overload below takes a dialog
      // directly.
      var migrationDialog = IOContainer.Instance.Resolve<IMigrationDialog>(
        UnityContainerTypeNames.Tesseract);

      return MigrateInitialCatalogAsync(migrationDialog);
    }

    public async Task<MigrationResult> MigrateInitialCatalogAsync(IMigrationDialog migrationDialog)
    {
      var previousCatalogPath = _settings.LastCatalogPath;
      var result = await MigrateCatalogAsync(migrationDialog, previousCatalogPath);

      // NotRequired falls through the switch and leaves LastCatalogPath as it was.
      switch (result.Status)
      {
        case MigrationStatus.Success:
          _settings.LastCatalogPath = result.NewCatalogPath;
          _hasMigrationOccurred = true;
          break;

        // A failed or cancelled migration clears the stored path rather than keeping the
        // old-version one.
        case MigrationStatus.Failed:
        case MigrationStatus.Cancelled:
          _settings.LastCatalogPath = null;
          break;
      }

      return result;
    }

    public Task<MigrationResult> MigrateCatalogAsync(string oldPath)
    {
      // Same flow as the initial migration, but with the dialog registered under the Mercury name.
      var migrationDialog = IOContainer.Instance.Resolve<IMigrationDialog>(
        UnityContainerTypeNames.Mercury);

      return MigrateCatalogAsync(migrationDialog, oldPath);
    }

    public async Task<MigrationResult> MigrateCatalogAsync(IMigrationDialog migrationDialog, string oldPath)
    {
      try
      {
        // An empty or missing path returns NotRequired without showing any dialog.
        if (string.IsNullOrEmpty(oldPath) || !FileOperationsHelper.IsFileExist(oldPath))
        {
          return new MigrationResult(MigrationStatus.NotRequired);
        }

        // For example, 3 leads to the confirm dialog, -1 gives Failed, and any other value such as
        // 4 gives NotRequired.
        var version = _dbManager.GetDBMajorVersion(oldPath);

        switch (version)
        {
          case OldMajorVersion:
            var oldFolderPath = Path.GetDirectoryName(oldPath);
            // On confirmation the result's NewCatalogPath holds the destination folder; any other
            // status is returned unchanged.
            var result = await migrationDialog.ShowConfirmMigrationAsync(oldFolderPath);

            if (result.Status == MigrationStatus.Success)
            {
              var newCatalogPath = result.NewCatalogPath;

              // The copy starts on the thread pool before the progress dialog awaits it.
              var task = MigrateCatalogFolderAsync(oldFolderPath, newCatalogPath);
              await migrationDialog.ShowProgressAsync(task);

              // The database keeps its file name under the new folder: old/cat.db copied into dest
              // gives dest/cat.db.
              var newPath = Path.Combine(newCatalogPath, Path.GetFileName(oldPath));

              // Checks that the copy actually produced the database file before it is touched.
              if (!File.Exists(newPath))
              {
                return await migrationDialog.ShowMigrationFailedAsync();
              }

              // Called with the copied path only, after the file is confirmed present.
              _dbManager.SetDBMajorVersion(newPath);

              await migrationDialog.ShowMigrationSuccessAsync(newPath);
              return new MigrationResult(result.Status, newPath);
            }

            return result;

          case CorruptedDBVersion:
            return new MigrationResult(MigrationStatus.Failed);
        }

        return new MigrationResult(MigrationStatus.NotRequired);
      }
      catch (Exception ex)
      {
        // Any exception is logged and falls through to the failed dialog, whose result is
        // returned.
        Log.Warning(ex);
      }

      return await migrationDialog.ShowMigrationFailedAsync();
    }

    private Task MigrateCatalogFolderAsync(string oldCatalogFolderPath, string newCatalogPath)
    {
      return Task.Run(() =>
      {
        // The Backups and PreviewCache subfolders are left out of the copy.
        var excludedFolders = new[] { "Backups", "PreviewCache" };
        FileSystemHelper.DirectoryCopy(oldCatalogFolderPath, newCatalogPath, true, null, excludedFolders, true);
      });
    }

    private void MigrateSettings(DAMStateSettings oldDAMSettings)
    {
      MigrateSettings(oldDAMSettings, _settings);

      // LoaderSettings for the old install needs the default preset group id to load.
      var defaultPresetGroupId = _applicationInfo.DefaultPresetGroupId;
      var oldSettings = new LoaderSettings(_oldPathsProvider, defaultPresetGroupId);
      MigrateSettings(oldSettings, _commonSettings);
    }

    private void MigrateUserPresets()
    {
      try
      {
        // A failure in this step is logged and swallowed, so the settings already migrated stay in
        // place.
        var oldUserPresets = new DirectoryInfo(_oldPathsProvider.GetUserPresetsPath());
        if (oldUserPresets.Exists)
        {
          var userPresets = Directory.CreateDirectory(_pathsProvider.GetUserPresetsPath());

          // Both plain .lmp files and folders named *.lmp count as user presets.
          CopyPresets(userPresets, oldUserPresets.EnumerateFiles("*.lmp"));
          CopyPresets(userPresets, oldUserPresets.EnumerateDirectories("*.lmp"));
        }
      }
      catch (Exception ex)
      {
        Log.Error($"Error migrate {nameof(MigrateUserPresets)}: {ex}");
      }
    }

    private void MigrateExtraPresets()
    {
      try
      {
        var oldExtraPresets = new DirectoryInfo(_oldPathsProvider.GetExternalPresetsPath());
        if (oldExtraPresets.Exists)
        {
          // Each old subfolder is recreated by name under the new external presets path, and only
          // its top-level files are copied.
          foreach (var directory in oldExtraPresets.EnumerateDirectories())
          {
            var path = Path.Combine(_pathsProvider.GetExternalPresetsPath(), directory.Name);
            var destDirectory = Directory.CreateDirectory(path);
            CopyPresets(destDirectory, directory.EnumerateFiles());
          }
        }
      }
      catch (Exception ex)
      {
        Log.Error($"Error migrate {nameof(MigrateExtraPresets)}: {ex}");
      }
    }

    private void MigrateSettings(LoaderSettings oldSettings, ICommonSettings newSettings)
    {
      // If Load returns false, nothing is copied.
      if (oldSettings.Load())
      {
        newSettings.AddRecentLutFiles(oldSettings.RecentLutFiles);
      }
    }

    private void MigrateSettings(IDAMStateSettings oldSettings, IDAMSettings newSettings)
    {
      if (oldSettings.Load())
      {
        // The old CatalogPath becomes LastCatalogPath, which MigrateInitialCatalogAsync later
        // reads as its source.
        newSettings.LastCatalogPath = oldSettings.CatalogPath;
        newSettings.SelectedNodeId = oldSettings.SelectedNodeId;
        newSettings.SelectedDocumentGuid = oldSettings.SelectedDocumentGuid;
        newSettings.SelectedViewMode = oldSettings.SelectedViewMode;
        newSettings.SelectedRightPanelView = oldSettings.SelectedRightPanelView;
        newSettings.SelectedGalleryItemHeight = oldSettings.SelectedGalleryItemHeight;
      }
    }

    private static void CopyPresets(DirectoryInfo destination, IEnumerable<FileInfo> presets)
    {
      foreach (var preset in presets)
      {
        // There is no per-file catch, so one failing file stops the loop and the exception reaches
        // the caller's handler.
        preset.CopyTo(destination);
      }
    }

    private void CopyPresets(DirectoryInfo destination, IEnumerable<DirectoryInfo> directories)
    {
      foreach (var directory in directories)
      {
        // The per-folder catch lets a failing folder be logged while the remaining folders are
        // still copied.
        try
        {
          var subDestination = destination.CreateSubdirectory(directory.Name);
          directory.CopyTo(subDestination, true, null);
        }
        catch (Exception ex)
        {
          Log.Warning(ex);
        }
      }
    }
  }
}
