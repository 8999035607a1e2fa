// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.
namespace Luminar.UI.Models.Navigation
{
    /// <summary>
    /// A static class can't be created or derived from, and internal keeps it out of other
    /// assemblies' sight. Each holder therefore adds a name to its namespace and nothing that code
    /// can use.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.SharedModels
{
    /// <summary>
    /// The holders share one name without clashing, because each sits in a different namespace and
    /// a using directive imports a namespace, not a class.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.PanoramaServices
{
    /// <summary>
    /// The compiler rejects a using directive whose namespace no declaration in the build or its
    /// references defines; one type is enough to make it resolve.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Windows
{
    /// <summary>
    /// A namespace may be declared any number of times, and the declarations merge. A holder
    /// therefore never conflicts with real types elsewhere in the same namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.PanoramaServices.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.ViewModels.Previews
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Controls
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Views.Screens
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Presenter
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.ViewModels.Onboarding.Scenarios
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Logics.EventsAggregator
{
    /// <summary>
    /// Namespaces merge across assemblies too, so a holder can sit in a Common namespace beside
    /// types that referenced libraries put there. The namespace's name need not match this
    /// assembly's.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.AdornerPanel
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Controls.DiscoverabilityTip
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Models.Menu
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.RightPanel
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.RightPanel.ViewModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Files.Enums
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Files.FileOperations
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Commands
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.DataModels.Image
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Enums.Commands
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Enums.Managers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Enums.Transformations
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.DevelopModeEvents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.SystemEvents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Event.UIEvents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Localization
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Tutorial
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.UI.Localization
{
    internal static class NamespaceHolder
    {
    }
}

namespace DAMCore.ImporterExporterCore
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.DataModels.Import
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Search.Mediators
{
    internal static class NamespaceHolder
    {
    }
}

namespace LuminarAI.Core.Generative
{
    /// <summary>
    /// A dotted namespace declaration also declares every namespace it is nested in. For example,
    /// LuminarAI.Core.Generative.Commands also declares LuminarAI.Core and LuminarAI.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace LuminarAI.Core.Generative.Commands
{
    internal static class NamespaceHolder
    {
    }
}

namespace LuminarAI.Core.Generative.ViewModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Tutorial.Extensions
{
    internal static class NamespaceHolder
    {
    }
}

// Declared with no type, so that the namespace stays inside this part: a type here would put a
// Luminar5.Common namespace before 056's Common.* imports.
namespace Luminar5.Common.Hand
{
}

// Declared with no type, so that it does not hide WPF's Dispatcher where Luminar.UI files name it.
namespace Luminar.UI.Dispatcher
{
}

namespace Luminar.UI.Models.Helpers
{
    /// <summary>
    /// Unlike the empty declarations above, a holder puts a type, and with it the namespace's name,
    /// into the assembly's metadata, which records namespaces only as parts of type names. An empty
    /// declaration counts only within this build.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// The CN login view imports these and uses nothing of them.
namespace Common.Infrastructure.Views { }
namespace Common.Infrastructure.Web.Modules.Trial { }
namespace Common.MVVM.Views { }

// The guided tutorial toolbar and the gallery header, filter-and-sort and empty-state view models
// import these and use nothing of them.
namespace Common.Core.Interfaces.Utilities { }
namespace Luminar.DAM.Core.Commands { }
namespace Luminar.DAM.Core.Models.Nodes.SmartFilters { }

namespace Luminar.UI.ViewModels.Trial
{
    /// <summary>
    /// Removing a holder whose namespace has no other declaration makes every file that imports
    /// that namespace fail to compile.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

// The gallery core (GalleryModel, GalleryImageViewModel, GalleryImageAttributesViewModel,
// AttributesPanelViewModel) and the gallery view model import these and use nothing of them.
namespace Common.Infrastructure.Interfaces.Editors { }
namespace Common.Infrastructure.Interfaces.Events { }
namespace Common.Infrastructure.Interfaces.Helpers { }
namespace Common.Infrastructure.Models.Common { }
namespace Common.Infrastructure.Models.Images { }
namespace Common.Infrastructure.Serialization { }
namespace Luminar.DAM.Core.ContainerEventManagers { }
namespace Luminar.DAM.Core.Interfaces.ContainerEventManager { }
namespace Luminar.DAM.Core.Interfaces.Editors { }
namespace Luminar.DAM.Core.Interfaces.Events { }
namespace Luminar.DAM.Core.Models.Attributes { }
namespace Luminar.DAM.Core.Models.Containers { }
namespace Luminar.DAM.Core.Models.Images { }
namespace Luminar.FastStart.Controls.Events { }
namespace Luminar.UI.Mvvm { }
namespace Luminar.UI.ViewModels.Gallery { }
namespace LuminarAI.Controls.Events { }
namespace LuminarAI.EducationCenter { }
namespace Luminar.DAM.Core.Mediators.Arguments { }
namespace Luminar.DAM.Core.Mediators.Arguments.Results { }
namespace Luminar.DAM.Infrastructure.Settings.Gallery { }
namespace Common.Core.Logger { }
namespace Common.Infrastructure.Events.Gallery.Attributes { }
namespace Common.Log { }
namespace Common.Core.UI.Item { }
namespace Luminar.UI.ViewModels.GalleryToolBars.ContextMenus { }
namespace Common.UI.Converters { }
namespace Common.Infrastructure.Commands { }
namespace Common.Infrastructure.Interfaces.Mediators { }
namespace Luminar.DAM.Gallery.Events { }
namespace Luminar.DAM.Infrastructure.Messages { }
namespace Luminar.DAM.Core.Auxiliary.MVVM { }
