using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Managers;
using System.Collections.Generic;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Service scenario manager
    /// </summary>
    public interface IScenarioLoaderService
    {
        /// <summary>
        /// gets all scenarios
        /// </summary>
        /// <returns>return all scenarios</returns>
        IEnumerable<IScenarioViewModel> GetAllScenarios();

        /// <summary>
        /// gets scenario by id
        /// </summary>
        /// <param name="id">scenario id</param>
        /// <returns>return scenario by id</returns>
        IScenarioViewModel GetScenarioById(int id);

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
        /// gets path to tuorial folder
        /// </summary>
        /// <returns>return tutorial folder</returns>
        string GetTutorialFolder();
    }
}
