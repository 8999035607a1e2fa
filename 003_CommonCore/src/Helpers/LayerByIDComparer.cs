using System.Collections.Generic;
using Common.Core.Interfaces;

namespace Common.Core.Helpers
{
    /// <summary>
    /// Layers are the same when their ids are.
    /// </summary>
    public class LayerByIDComparer : IEqualityComparer<ILayer>
    {
        public bool Equals(ILayer x, ILayer y)
        {
            return ReferenceEquals(x, y) || (x != null && y != null && x.ID == y.ID);
        }

        public int GetHashCode(ILayer obj)
        {
            return obj.ID.GetHashCode();
        }
    }
}
