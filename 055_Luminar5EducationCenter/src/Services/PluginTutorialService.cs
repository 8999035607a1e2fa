/*
 * Tutorial service that does nothing: it reports no tutorial mode and no update needed, returns an
 * empty scenario list and an empty folder path, and ignores the image and resource calls.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Managers;
using Common.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Infrastructure.Interfaces;
using Unity;

namespace Luminar5.EducationCenter.Services
{
    public class PluginTutorialService : ITutorialService
    {
        /// <summary>
        /// Parameterless, so the container supplies no dependencies.
        /// </summary>
        [InjectionConstructor]
        public PluginTutorialService() { }

        public bool IsTutorialMode => false;

        /// <summary>
        /// Never raised here, so subscribers are never told of a scenario.
        /// </summary>
        public event Action<IScenarioViewModel> ScenarioChanged;
        public IEnumerable<IScenarioInfo> CopyImagesToTutorialDirectory(IDAMCatalogPathsProvider catalogPathsProvider) => new List<IScenarioInfo>();

        public bool TutorialUpdateIsNeeded() => false;

        public void AddPreloadedResources(ICacheManager cacheManager, IDAMCatalogPathsProvider catalogPathsProvider)
        {
        }

        public void SetLoadedImage(bool isImageTutorial = false, int? tutorialId = null)
        {
        }

        public string GetTutorialFolder()
        {
            return string.Empty;
        }
    }
}
