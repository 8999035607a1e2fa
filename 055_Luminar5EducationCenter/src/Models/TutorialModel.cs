/*
 * A thin model that forwards scenario loading and tutorial image copying to the injected scenario
 * loader service. It adds only one thing of its own: the mapping of a missing scenario id.
 */
using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar5.EducationCenter.Models;

public class TutorialModel
{
    #region Constructor

    public TutorialModel(IScenarioLoaderService scenarioLoaderService)
    {
        _scenarioLoaderService = scenarioLoaderService;
    }

    #endregion

    #region private members

    private readonly IScenarioLoaderService _scenarioLoaderService;

    #endregion

    #region internal methods

    /// <summary>
    /// A null id is passed on as -1; what comes back for that id is up to the service.
    /// </summary>
    internal IScenarioViewModel LoadScenario(int? id)
    {
        return _scenarioLoaderService.GetScenarioById(id ?? -1);
    }

    /// <summary>
    /// Copies images from the installation folder to the catalog folder
    /// </summary>
    /// <returns>Returns list of loaded scenarios</returns>
    public IEnumerable<IScenarioInfo> CopyImagesToTutorialDirectory(IDAMCatalogPathsProvider catalogPathsProvider)
    {
        // The returned sequence comes straight from the service, with nothing filtered or added
        // here.
        return _scenarioLoaderService.CopyImagesToTutorialDirectory(catalogPathsProvider);
    }

    #endregion
}
