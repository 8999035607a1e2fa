using System.Collections.Generic;
using Common.Core.Interfaces.Filters;

namespace Common.Core.DataModels
{
    /// <summary>
    /// A workspace: the filters a layer starts with, under an identifier and a name.
    /// </summary>
    public class WorkspaceInfo
    {
        public string Identifier { get; set; }

        public string Name { get; set; }

        public string Uuid { get; set; }

        public List<IFilterDTO> Filters { get; set; } = new List<IFilterDTO>();
    }
}
