/*
 * Holds three lists of filter values for guided tutorials (levels, tools and topics), each
 * starting empty rather than null.
 */
using System.Collections.Generic;

namespace Luminar.DAM.Core.DataModels
{
    public class GuidedTutorialFiltersDataModel
    {
        public List<string> Levels { get; set; } = new List<string>();
        public List<string> Tools { get; set; } = new List<string>();
        public List<string> Topics { get; set; } = new List<string>();
    }
}
