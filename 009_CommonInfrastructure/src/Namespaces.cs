// Some files of the editor core import namespaces of this assembly from which they use nothing.
// These declarations only give those namespaces a type, with no members.
namespace Common.Infrastructure.Events.Interfaces
{
    /// <summary>
    /// Static and internal, so it is never instantiated and no other assembly can name it.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Settings
{
    /// <summary>
    /// Shares its simple name with every holder here; the enclosing namespace keeps the full names
    /// apart.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Theme
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Dialogs.Messages
{
    /// <summary>
    /// Declaring Interfaces.Dialogs.Messages also declares each parent namespace in the chain.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Python.Models
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Logics.Cancellation
{
    /// <summary>
    /// A child of the namespace that holds LongProcessingManager; a using of either one imports
    /// none of the other's types.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Json
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Models.LUTCollection
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Utils
{
    /// <summary>
    /// Utils and Utilities are separate namespaces, so a using of one does not reach the other.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Hotkeys
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.ServiceLocation
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.FilterCommon
{
    /// <summary>
    /// FilterCommon, Filters and Logics.Filters are three separate namespaces, each with its own
    /// holder.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.IoC
{
    /// <summary>
    /// A child of the namespace that holds PrintHelper; importing the parent does not import this
    /// child.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Converter
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.EditingEvents
{
    /// <summary>
    /// A sibling of ExportEvents and UndoRedoEvents under Events.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Constants
{
    /// <summary>
    /// Constants is a different namespace from Consts, which holds the address set.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.EventsArgs
{
    /// <summary>
    /// EventsArgs is a different name from Events.EventArgs, which the panorama contract imports.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.EditedImage
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Logics.Filters
{
    /// <summary>
    /// Logics.Filters is not the same namespace as the top-level Filters.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.RadialGradient.Interfaces
{
    /// <summary>
    /// Declaring RadialGradient.Interfaces also declares RadialGradient.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Controls
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.ImageProcessing.Tools
{
    /// <summary>
    /// A child of the namespace that holds IGenerativeProcessor, and separate from the top-level
    /// Tools.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.ImageProcessing.Data.ViewSettings
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Logics.Extensions
{
    /// <summary>
    /// Despite its name, this namespace gains no extension methods from its holder.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.Colors
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.TransferModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Luminar
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Logics.Analytics
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Logics
{
    /// <summary>
    /// Interfaces.Logics is separate from Logics, where LongProcessingManager lives.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Effects
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Errors
{
    /// <summary>
    /// Common.Errors is a different namespace from Exceptions.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.MonitoringSession
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Logics
{
    /// <summary>
    /// Its child Common.Logics.Attributes needs a holder of its own, because a type in a parent
    /// namespace does not declare a child.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Logics.Attributes
{
    /// <summary>
    /// On its own, this holder would also declare Common.Logics.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.FileSystem
{
    /// <summary>
    /// Separate from the top-level FileSystem namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.FileSystem
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Logging
{
    /// <summary>
    /// Log is in Logics.Loggers, so importing Logging does not bring it into scope.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.ModelListeners
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.mMisc
{
    /// <summary>
    /// A using must match mMisc exactly, since C# names are case-sensitive.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Filters
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.CommonEvents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Helpers.Platform
{
    /// <summary>
    /// Also declares Common.Helpers.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Logics.Navigation
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Logics.NavigationHelpers
{
    /// <summary>
    /// A sibling of Logics.Navigation, not a child of it.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Logics.Helpers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Services
{
    /// <summary>
    /// Services, Interfaces.Services and Common.Services are three separate namespaces.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Interfaces
{
    /// <summary>
    /// Separate from the top-level Interfaces namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Loggers
{
    /// <summary>
    /// Log and PerformanceLogger sit in Logics.Loggers, not in this namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.UI
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Messages.Base.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Messages.Events.HistoryMessages
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Presets
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Presets.Serializing.DataModels
{
    /// <summary>
    /// Also declares Presets.Serializing.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Files.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.EventsExtensions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.Files
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Utilities
{
    /// <summary>
    /// Separate from Utils above.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.DialogService
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Resources
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.ImageProcessing.Processors
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Tools
{
    /// <summary>
    /// Separate from ImageProcessing.Tools.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Abstract
{
    /// <summary>
    /// Not Mediators.Abstract, where the command managers are declared.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.DataModels.Export.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Models.Instruments
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Tutorials.Instruments.InstrumentsHandbooks
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Tutorials.Instruments.InstrumentsHandbooks.Widgets
{
    /// <summary>
    /// Its parent InstrumentsHandbooks has its own holder just above.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Presets
{
    /// <summary>
    /// Separate from the top-level Presets namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.Instruments
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Pipeline
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.ImageProcessing.Composer.Base
{
    /// <summary>
    /// Importing the Composer namespace of IPanoramaComposer does not bring Base into scope.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.ValueObjects.Id
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Exceptions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Services
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Mediators.Content
{
    /// <summary>
    /// A sibling of Mediators.Abstract under the namespace that holds the event container.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Messaging
{
    /// <summary>
    /// Separate from Common.Messaging below.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Messaging
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.OperatingSystem
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Services
{
    /// <summary>
    /// Its children AIService and ImageProcessing each get their own holder below.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Enums.Common
{
    /// <summary>
    /// Not the Common.Enums namespace that holds MessageType.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Plugins
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Services.AIService
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Services.ImageProcessing
{
    /// <summary>
    /// Separate from the top-level ImageProcessing namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// Imported under an alias by 056's HDR merge tool, which uses nothing of it.
namespace Common.Infrastructure.Common.Enums
{
    /// <summary>
    /// Public, unlike the holders, so other assemblies can refer to it. With no members, its only
    /// value without a cast is the default, 0.
    /// </summary>
    public enum MessageType
    {
    }
}
