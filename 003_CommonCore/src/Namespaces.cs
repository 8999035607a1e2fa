// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.
namespace Common.Core.Constants
{
    /// <summary>
    /// Being internal, static and empty, it cannot be instantiated, holds no state and is not
    /// visible outside this assembly.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Adjustments
{
    /// <summary>
    /// Every namespace here declares a class with this same simple name, and they do not clash
    /// because their full names differ. A file that imports two of these namespaces and writes
    /// NamespaceHolder unqualified would get an ambiguous-reference error.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.EnvironmentProvider
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.ExtensionsMethods
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Factory
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Providers.SpecialProviders
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.DataModels.WorkspaceDataModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Interfaces.SessionHistory
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.MiplModels.FilterAdjustmentLayers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.CloneAndStamp
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.FlipRotate
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.UndoRedo
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Processing.AdjustmentsProcessing
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.DataModels.Processing
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Enums
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.EnumVars
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.EventArguments
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Interfaces.ImageView.Common
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Files
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Editor.AppCommands.Brush
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Application
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.DataExchangeModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Layers.BitmapManipulations
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Interfaces.Tools
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Analytics
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Contracts
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Settings
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Tasks.PriorityQueuedTasks
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.DataModels.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Enums.Organize
{
    /// <summary>
    /// Common.Core.Enums.Organize has a holder of its own, separate from the one in
    /// Common.Core.Enums; the two are distinct classes.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.CacheReport
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.ViewModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Layers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Presets.DataModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Services.ImageProcessing
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Services.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Interfaces.Masking
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Catalog
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Interfaces.Errors
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Document.Transform
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Scripts.Profile
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Scripting
{
    /// <summary>
    /// Once another type is declared in one of these namespaces, the using directives that import
    /// it no longer depend on that namespace's holder.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
