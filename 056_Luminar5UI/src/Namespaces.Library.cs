// Files of the extensions, generative tools and library panel import namespaces from which they use
// nothing. These declarations only give those namespaces a type, with no members.

namespace Common.Core.Common
{
    /// <summary>
    /// Declaring this namespace makes Common a member of Common.Core. Code declared inside
    /// Common.Core that writes a name beginning with Common. now looks in Common.Core.Common first,
    /// so references to the root Common namespace written there need global::Common.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Interfaces.AlignmentAdjustments
{
    /// <summary>
    /// Static and empty, so it can be neither instantiated nor inherited; internal, so it adds
    /// nothing to the assembly's public types. Its only effect is that this namespace exists for
    /// using directives.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Image.Renders.Panoramas
{
    /// <summary>
    /// Every holder has the same simple name and is kept apart only by its namespace. A second
    /// holder in the same namespace, in either of these two files, would be a duplicate definition.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Nodes
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.RectangleComponents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Renders.Rectangle
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Renders.Transform
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Renders.Transformation
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Unity
{
    /// <summary>
    /// Inside Common.Core.Models, the simple name Unity now resolves to this namespace before
    /// anything of that name reached through a file-level using.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Crop.Converters
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.ImageProcessing.Extensions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Windows
{
    /// <summary>
    /// This also declares Common.Infrastructure.Common. Code inside Common.Infrastructure that
    /// writes a name beginning with Common. therefore binds to that inner namespace first and needs
    /// global::Common to reach the root.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Enums.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.EventArgs.String
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Extensions.Collections
{
    /// <summary>
    /// A file that imports two of these namespaces cannot name NamespaceHolder unqualified, because
    /// the name would be ambiguous between the holders.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Extensions.Media
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Extensions.SingleModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Identity
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Base.Commands
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Config
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Managers
{
    /// <summary>
    /// A real type can be added to this namespace without touching the holder; only another type
    /// named NamespaceHolder would clash with it.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Mediators.Commands
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Mediators.Commands.Modes
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Mediators.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Models.ApplicationEvents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Models.Canvas.ImageContainer.Models
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Models.EditorHistory
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Providers.Http.Constants
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.SDLibrary.Enums
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.ViewModel
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.MVVM.Controls.RightPanel.Extensions.Base.ViewModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Native.Helpers.Types
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.OpticalCorrections.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.UI.Constants
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.UI.Controls.ScrollViewers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.UI.DragDrop
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.Constants
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.Enums.Backend
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.Enums.Errors
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.Enums.Flows
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.Licensing.Models.Requests
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.Models.Api.TwinFormats
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Actions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Enums.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Extensions.Enums
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Extensions.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Extensions.LibraryContainers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Extensions.Panorama
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Models.Settings
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Models.SmartSearch
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Services.ExceptionHandlers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Services.ExceptionHandlers.Exceptions.SmartSearch
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Stories.StateStories
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Structs
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Threading
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.RightPanel.ViewModels.RightPanel.Library.Generative
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Infrastructure.Utils
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Models.Launch
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.ToolBehaviors
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Utils
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.ViewModels.RightPanel.Library.Generative
{
    /// <summary>
    /// Distinct from Luminar5.UI.ViewModels.RightPanel.Library.Generative, where the tips view
    /// model is declared; a using of one namespace does not import the other.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.ViewModels.RightPanel.Library.Tools.Panorama
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Views.Dialogs.Tools.Panorama
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar4.MainContent.Prism
{
    /// <summary>
    /// Inside Luminar4.MainContent, a name beginning with Prism. now looks in this namespace first.
    /// References to the Prism library written in that namespace need global::Prism or a file-level
    /// using.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Models.Unity
{
    /// <summary>
    /// Inside Luminar5.UI.Models, the simple name Unity resolves here before any file-level import
    /// of that name.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Models.Utils
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Views.RightPanel.Library.HdrMerge
{
    /// <summary>
    /// Namespace names are case-sensitive. This one is HdrMerge under Views, and a using that
    /// writes HDRMerge here would not bind to it.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Views.Warden.Views.Library.Panorama
{
    /// <summary>
    /// Inside Luminar5.UI.Views.Warden, a name beginning with Views. binds to this inner Views
    /// namespace, not to Luminar5.UI.Views.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Commands { }

namespace Luminar5.UI.Contracts { }

namespace Luminar5.UI.Contracts.ViewModels { }

namespace Luminar5.UI.Resources { }

namespace Luminar5.UI.ViewModels.Extensions { }

namespace Luminar5.UI.Views.Tools.Crop { }

// The library panel's tool views import these namespaces, which hold nothing they use; declared
// here with no type.
namespace Common.Filters.Models.Settings { }
namespace Common.Infrastructure.ViewModels { }
namespace Common.UI.Panels { }
namespace CustomizationProperties.Luminar.Base { }
namespace Luminar.DAM.Core.Assets { }
namespace Luminar.DAM.Core.Messanging { }
namespace Luminar.DAM.Core.ViewModels { }
namespace Luminar.DAM.Library.Controls { }
namespace Luminar.DAM.Library.Extensions { }
namespace Luminar.DAM.Library.Interfaces.Library { }
namespace Luminar.DAM.ViewModels.Tools { }
namespace LuminarAI.Core.Base.Library { }
