using System.Collections.Generic;

namespace Common.Infrastructure.Common.Collections.Interfaces
{
    /// <summary>
    /// A collection that its holders read and do not change, with its items in order.
    /// </summary>
    public interface IExtendedReadOnlyCollection<out T> : IReadOnlyList<T>
    {
    }
}
