using System;
using System.Collections.Generic;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// The main window's helper: a second start of the program hands its arguments on through it.
    /// </summary>
    public interface IWindowHelper
    {
        event Action<IReadOnlyCollection<string>> ArgumentsReceived;
    }
}
