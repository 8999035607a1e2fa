/*
 * Holds one scenario's id, image file, image-state file and state resource names as a plain,
 * settable implementation of IScenarioInfo.
 */
using System.Collections.Generic;
using Luminar.DAM.Core.Interfaces.Tutorial;

namespace Luminar5.EducationCenter.Models;

public class ScenarioInfo : IScenarioInfo
{
    #region public property

    public string ImageFile { get; set; }

    public int Id { get; set; }

    public string ImageFileState { get; set; }

    public IEnumerable<string> StateResources { get; set; }

    #endregion
}
