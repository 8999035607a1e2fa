/*
 * Builds the tutorial scenarios from a versioned scenario.json and lays out their files for the
 * current catalog. InitScenarios copies that file from the app's Data\Tutorials folder into the
 * catalog's Sample Images folder, loads it from there, and turns each entry into a view model; the
 * loaded version becomes _currentVersion. CopyImagesToTutorialDirectory then deletes older
 * versioned image folders and copies each scenario's image, state file and state resources into
 * the versioned folder, the cache folder and the resource folder. Lookups by id and
 * TutorialUpdateIsNeeded read the same files, and plugin mode skips all rebuilding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Common.Core.Storages.Files;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics.Loggers;
using Common.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar5.EducationCenter.Models;
using Luminar5.EducationCenter.ViewModels;
using Unity;

namespace Luminar5.EducationCenter.Services
{
    public class ScenarioLoader : IScenarioLoaderService
    {
        private const string ScenarioFileName = "scenario.json";
        /// <summary>
        /// Folder names joined into paths: the app keeps Data\Tutorials with Images and
        /// States\Resources under it, while the catalog and the data folder each get a Sample
        /// Images folder.
        /// </summary>
        private const string DataDir = "Data";
        private const string ScenarioDir = "Tutorials";
        private const string SampleImagesDir = "Sample Images";
        private const string ImagesDir = "Images";
        private const string StatesDir = "States";
        private const string ResourcesDir = "Resources";

        /// <summary>
        /// Rebuilt by InitScenarios; CleanScenarios sets it to null, and it stays null when
        /// scenario.json can't be loaded.
        /// </summary>
        private List<IScenarioViewModel> _allScenarios = new List<IScenarioViewModel>();
        /// <summary>
        /// Catalog path the list was built for; a different LastCatalogPath triggers a rebuild.
        /// </summary>
        private string _catalogFileName;
        /// <summary>
        /// Version from the last loaded scenario.json, 0 when none was loaded; it names the
        /// versioned image folder and gates copying.
        /// </summary>
        private int _currentVersion;
        private readonly ElementStepFactory _elementStepFactory;
        private readonly IPluginHelper _pluginHelper;
        private readonly IRenderManager _renderManager;
        private readonly IApplicationInfo _applicationInfo;
        private IDAMPathsProvider _pathsProvider;

        [InjectionConstructor]
        public ScenarioLoader(IDAMPathsProvider pathsProvider, ElementStepFactory elementStepFactory, IPluginHelper pluginHelper, IRenderManager renderManager, IApplicationInfo applicationInfo)
        {
            _elementStepFactory = elementStepFactory;
            _pathsProvider = pathsProvider;
            _pluginHelper = pluginHelper;
            _renderManager = renderManager;
            _applicationInfo = applicationInfo;
        }

        public IEnumerable<IScenarioViewModel> GetAllScenarios()
        {
            // Returns the list as last built without rebuilding it, so it can be null or belong to
            // an earlier catalog.
            return _allScenarios;
        }

        public IScenarioViewModel GetScenarioById(int id)
        {
            // Rebuilds only when the catalog path changed, so repeated lookups reuse the list.
            InitScenarios();
            return _allScenarios?.FirstOrDefault(x => x.Id == id);
        }

        public IEnumerable<IScenarioInfo> CopyImagesToTutorialDirectory(IDAMCatalogPathsProvider catalogPathsProvider)
        {
            // Forces the scenario.json copy and a reload, which also sets _currentVersion before
            // the cleanup below uses it.
            InitScenarios(true);
            CleanUpOldTutorial();

            var scenariosInfo = new List<IScenarioInfo>();
            // Version 0 means scenario.json wasn't loaded, so nothing is copied and an empty list
            // is returned.
            if (_currentVersion != 0)
            {
                // Source images come from the app install, next to the executable.
                var pathToImages = Path.Combine(Path.GetDirectoryName(_pathsProvider.GetAppExeFullPath()), DataDir, ScenarioDir, ImagesDir);
                var newPathToImages = GetTutorialFolder();

                CreateDirectory(newPathToImages);
                // States go to the catalog's cache folder and state resources to its app resource
                // folder.
                _allScenarios?.ToList().ForEach(scenario => scenariosInfo.Add(CopyImageToTutorialDirectory(scenario, pathToImages, newPathToImages, catalogPathsProvider.GetCacheFolderPath(), catalogPathsProvider.GetAppResourcePath())));
            }

            return scenariosInfo;
        }

        public bool TutorialUpdateIsNeeded()
        {
            var scenarioPath = Path.Combine(GetPathToAppScenarioFile(), ScenarioFileName);
            var catalogScenarioPath = Path.Combine(Path.GetDirectoryName(SettingsProvider.DAMSettings.LastCatalogPath), SampleImagesDir, ScenarioFileName);
            if (File.Exists(catalogScenarioPath))
            {
                var appVersion = Load(scenarioPath)?.Version;
                var catalogVersion = Load(catalogScenarioPath)?.Version;
                // Both versions must load: app 3 with catalog 2 gives true, equal versions give
                // false, and an unreadable file on either side gives false.
                return catalogVersion < appVersion && catalogVersion != null && appVersion != null;
            }

            // No catalog copy of scenario.json yet, so an update is reported.
            return true;
        }

        public void AddPreloadedResources(ICacheManager cacheManager, IDAMCatalogPathsProvider catalogPathsProvider)
        {
            var lutDirectory = new LutResourcesProvider(_pathsProvider).GetPreinstallResourcesDirectoryPath();
            string backgroundDirectory = new SkyReplacementResourcesProvider(_pathsProvider).GetPreinstallResourcesDirectoryPath();
            var destination = catalogPathsProvider.GetAppResourcePath();

            // Maps five preinstalled files, two .cube LUTs and three sky background images, to
            // fixed file names in the catalog's app resource folder; the cache manager receives
            // the whole map.
            var fileToPath = new Dictionary<string, string>
            {
                {Path.Combine(lutDirectory, @"Creative\Candlelight.cube"), Path.Combine(destination, "A31CD347-5B99-4148-ADCC-CEED62418CC5.CUBE")},
                {Path.Combine(lutDirectory, @"Cinematic Toning\San Diego.cube"), Path.Combine(destination, "8B1C7248-712B-4F0F-A193-E7C92AADCCD5.cube")},
                {Path.Combine(backgroundDirectory, @"Dramatic Sunset\Dramatic Sunset 2.jpg"), Path.Combine(destination, "4F55E59A-D20A-4991-9E97-FBA51DFD7D9D.jpg")},
                {Path.Combine(backgroundDirectory, @"Starry Night\Starry Night 2.jpg"), Path.Combine(destination, "E06223F3-875A-45B6-96EC-02AE515308D6.jpg")},
                {Path.Combine(backgroundDirectory, @"Bright Blue Sky\Bright Blue Sky 1.jpg"), Path.Combine(destination, "0AAB210D-9F16-4E3F-9BB3-6DF27AEAB61F.jpg")}
            };

            cacheManager.AddPreloadedResourcesToCache(fileToPath);
        }

        public string GetTutorialFolder()
        {
            // Version 3 gives <data folder>\Sample Images\3; version 0 gives an empty string.
            return _currentVersion != 0 ? Path.Combine(_pathsProvider.GetDataFolderPath(), SampleImagesDir, $"{_currentVersion}") : string.Empty;
        }

        private void CleanUpOldTutorial()
        {
            if (_currentVersion != 0)
            {
                // Deletes folders 1 to version-1, so version 4 removes 1, 2 and 3, version 1
                // removes none, and the current folder is kept.
                var oldVersions = Enumerable.Range(1, _currentVersion - 1);
                foreach (var item in oldVersions)
                {
                    var path = Path.Combine(_pathsProvider.GetDataFolderPath(), SampleImagesDir, $"{item}");
                    if (Directory.Exists(path))
                    {
                        DirectoryOperationsHelper.SafeDeleteDirectory(path);
                    }
                }
            }
        }

        /// <summary>
        /// Logs and returns false on failure instead of throwing.
        /// </summary>
        private static bool CreateDirectory(string newPathToImages)
        {
            try
            {
                if (!Directory.Exists(newPathToImages))
                {
                    FileSystemHelper.CreateDirectoryIfNotExists(newPathToImages);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        private string GetPathToAppScenarioFile()
        {
            return Path.Combine(Path.GetDirectoryName(_pathsProvider.GetAppExeFullPath()), DataDir, ScenarioDir);
        }

        private string GetPathToScenarioFile()
        {
            // Depends on _catalogFileName, which InitScenarios sets before calling this.
            return Path.Combine(Path.GetDirectoryName(_catalogFileName), SampleImagesDir);
        }

        private bool CopyScenarioFileToTutorialDirectory()
        {
            try
            {
                var pathToScenario = GetPathToAppScenarioFile();
                var newPath = GetPathToScenarioFile();
                var scenarioFile = Path.Combine(pathToScenario, ScenarioFileName);
                var newScenarioFile = Path.Combine(newPath, ScenarioFileName);
                CreateDirectory(newPath);
                // Forced copy, so the catalog gets the app's current scenario.json even when one
                // is already there.
                CopyTutorialFile(scenarioFile, newScenarioFile, true);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        private void InitScenarios(bool isNeedCopyImages = false)
        {
            // True when no list was built yet for the current catalog or the catalog has changed.
            var isEmptyCatalogName = string.IsNullOrEmpty(_catalogFileName) || _catalogFileName != SettingsProvider.DAMSettings.LastCatalogPath;

            var isPluginMode = _pluginHelper.IsPluginMode;

            // In plugin mode nothing is rebuilt, and the existing list and version stay.
            if (!isPluginMode && (isNeedCopyImages || isEmptyCatalogName))
            {
                // Unhooks the old view models and resets the version to 0 before rebuilding.
                CleanScenarios();
                // Must be set before the copy and the path lookup below, which derive the Sample
                // Images folder from it.
                _catalogFileName = SettingsProvider.DAMSettings.LastCatalogPath;

                if (isNeedCopyImages)
                {
                    CopyScenarioFileToTutorialDirectory();
                }

                // Scenarios are read from the catalog's copy, not from the app's file; without a
                // copy first, this is whatever the catalog already holds.
                var scenarioFile = Path.Combine(GetPathToScenarioFile(), ScenarioFileName);
                _allScenarios = CreateScenarios(scenarioFile);
            }
        }

        private void CleanScenarios()
        {
            _allScenarios?.ForEach(scenario =>
            {
                scenario.UnHookInterfaceElements();
            });
            _allScenarios = null;
            _currentVersion = 0;
        }

        private static IScenarioInfo CopyImageToTutorialDirectory(IScenarioViewModel scenario, string pathToImages, string newPathToImages, string pathToStates, string pathToResources)
        {
            // The destination always uses ImageFileName while the source is OriginalFileName when
            // set, so original a.jpg with image b.jpg copies Images\a.jpg to <folder>\b.jpg.
            var imageFile = Path.Combine(newPathToImages, scenario.ImageFileName);
            // Not forced, so an image already in the versioned folder is kept.
            CopyTutorialFile(string.IsNullOrEmpty(scenario.OriginalFileName) ? Path.Combine(pathToImages, scenario.ImageFileName) : Path.Combine(pathToImages, scenario.OriginalFileName), imageFile);

            CopyStateAndResources(scenario, pathToImages, pathToStates, pathToResources);

            return new ScenarioInfo
            {
                ImageFile = imageFile,
                Id = scenario.Id,
                ImageFileState = scenario.ImageFileState,
                StateResources = scenario.StateResources
            };
        }

        private static void CopyStateAndResources(IScenarioViewModel scenario, string pathToImages, string pathToStates, string pathToResources)
        {
            // Without a state file, its resources are skipped too.
            if (!string.IsNullOrEmpty(scenario.ImageFileState))
            {
                // Parent of the Images folder, so states are read from Data\Tutorials\States and
                // resources from States\Resources.
                var directoryPath = Path.GetDirectoryName(pathToImages);
                var toPathState = Path.Combine(pathToStates, scenario.ImageFileState);
                CopyTutorialFile(Path.Combine(directoryPath, StatesDir, scenario.ImageFileState), toPathState);

                if (scenario.StateResources != null)
                {
                    foreach (var stateResource in scenario.StateResources)
                    {
                        CopyTutorialFile(Path.Combine(directoryPath, StatesDir, ResourcesDir, stateResource), Path.Combine(pathToResources, stateResource));
                    }
                }
            }
        }

        private static void CopyTutorialFile(string sourceFileName, string destFileName, bool forceCopy = false)
        {
            try
            {
                // A missing source is skipped silently; copy errors are logged and not rethrown,
                // so one bad file doesn't stop the rest.
                if (File.Exists(sourceFileName))
                {
                    // Without forceCopy an existing destination is left unchanged.
                    if (forceCopy || !File.Exists(destFileName))
                    {
                        File.Copy(sourceFileName, destFileName, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private List<IScenarioViewModel> CreateScenarios(string fileName)
        {
            var tutorialScenarios = Load(fileName);
            List<IScenarioViewModel> viewModels = null;

            if (tutorialScenarios != null)
            {
                // The version is stored even if building the view models fails below.
                _currentVersion = tutorialScenarios.Version;
                viewModels = new List<IScenarioViewModel>();

                try
                {
                    // If any view model throws, the error is logged and the list keeps the ones
                    // built before it.
                    tutorialScenarios.Scenarios.ForEach(scenario => viewModels.Add(new ScenarioViewModel(scenario, _elementStepFactory, _renderManager, _applicationInfo)));
                }
                catch (Exception ex)
                {
                    Log.Error("Can't create onboarding scenarios", ex);
                }
            }

            return viewModels;
        }

        private static ScenariosData Load(string fileName)
        {
            // A missing file and a parse error both return null, which in CreateScenarios leaves
            // the list null and the version at 0.
            if (!File.Exists(fileName))
            {
                return null;
            }

            try
            {
                var jsonString = File.ReadAllText(fileName);
                return JsonSerializer.Deserialize<ScenariosData>(jsonString);
            }
            catch (Exception e)
            {
                Log.Error(e);
                return null;
            }
        }
    }
}
