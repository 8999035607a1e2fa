using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Managers;
using System;
using System.Collections.Generic;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Represents tutorial service
    /// </summary>
    public interface ITutorialService
    {
        /// <summary>
        /// is application in tutorial mode now
        /// </summary>
        bool IsTutorialMode { get; }


        /// <summary>
        /// current scenario
        /// </summary>
        event Action<IScenarioViewModel> ScenarioChanged;

        /// <summary>
        /// set loaded image to scenario
        /// </summary>
        void SetLoadedImage (bool isImageTutorial = false, int? tutorialId = null);

        /// <summary>
       /// Copy img to tutorial director
       /// </summary>
        IEnumerable<IScenarioInfo> CopyImagesToTutorialDirectory(IDAMCatalogPathsProvider catalogPathsProvider);

        /// <summary>
        /// checks if an update of the tutorial folder is required
        /// </summary>
        /// <returns></returns>
        bool TutorialUpdateIsNeeded();

        /// <summary>
        /// add tutorial image resources to cache
        /// </summary>
        void AddPreloadedResources(ICacheManager cacheManager, IDAMCatalogPathsProvider catalogPathsProvider);
        
        /// <summary>
        ///gets path to tuorial folder
        /// </summary>
        /// <returns>return tutorial folder</returns>
        string GetTutorialFolder();
    }
}
