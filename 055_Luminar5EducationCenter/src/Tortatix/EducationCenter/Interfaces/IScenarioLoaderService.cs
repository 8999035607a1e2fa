/*
 * Contract for a service that supplies scenario view models, all at once or singly by integer id,
 * and returns scenario info from an image-copying operation.
 */
using System.Collections.Generic;

using Luminar.DAM.Core.Interfaces.Tutorial;

namespace Tortatix.EducationCenter.Interfaces
{
    public interface IScenarioLoaderService
    {
        IEnumerable<IScenarioViewModel> GetAllScenarios();

        IScenarioViewModel GetScenarioById(int id);

        IEnumerable<IScenarioInfo> CopyImagesToTutorialDirectory();
    }
}
