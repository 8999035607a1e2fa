using System;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Holds the program's event groups, one per group type.
    /// </summary>
    public interface IEventMediatorContainer
    {
        void RegisterEventGroup(Type groupType, object group);

        /// <summary>
        /// The group registered under T; null when none is.
        /// </summary>
        T GetEvents<T>() where T : class;
    }
}
