using System;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// Tells about the "Tools and Filters" tab: which tab is open and when it changes or loads.
    /// </summary>
    public interface IToolsFiltersTabStateNotifier
    {
        event Action TabChanged;

        event Action<ButtonType> TabNavigated;

        event Action EditsTabLoaded;

        ButtonType CurrentTab { get; }
    }
}
