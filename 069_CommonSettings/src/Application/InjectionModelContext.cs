using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Settings.Trace;
using Common.UI.Helpers;
using Prism.Events;

namespace Common.Settings.Application
{
    /// <summary>
    /// What the start hands to the injection models that fill the program's container.
    /// </summary>
    public class InjectionModelContext
    {
        public IPathsProvider PathsProvider { get; init; }

        public IEventAggregator EventAggregator { get; init; }

        public IDispatcher Dispatcher { get; init; }

        public WindowBaseHelper WindowHelper { get; init; }

        public bool IsPlugin { get; init; }

        /// <summary>
        /// The host that started the program as its plug-in, read with IsPlugin.
        /// </summary>
        public PluginEnum CurrentPlugin { get; init; }

        public bool IsProfilePerformance { get; init; }

        public bool IsCustDev { get; init; }

        public IArgumentsProvider ArgsProvider { get; init; }

        public IDebugSettingsProvider DebugSettings { get; init; }

        public IPluginHelper PluginHelper { get; init; }
    }
}
