/*
 * A settable container that pairs a list of Scenario objects with an integer Version value.
 */
using System.Collections.Generic;

namespace Luminar5.EducationCenter.Models
{
    public class ScenariosData
    {
        #region public properties

        public List<Scenario> Scenarios { get; set; }

        public int Version { get; set; }

        #endregion
    }
}
