using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Infrastructure.Common.Collections.Interfaces;

namespace Common.Infrastructure.Common.Collections
{
    /// <summary>
    /// A read-only copy of items taken from a sequence.
    /// </summary>
    public class ExtendedReadOnlyCollection<T> : ReadOnlyCollection<T>, IExtendedReadOnlyCollection<T>
    {
        public ExtendedReadOnlyCollection(IEnumerable<T> items)
            : base(new List<T>(items))
        {
        }
    }
}
