using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The name a smart filter is shown under.
    /// </summary>
    public interface ISmartFilterNameConverter
    {
        string GetName(SmartFilterNodeModel smartFilterModel);
    }
}
