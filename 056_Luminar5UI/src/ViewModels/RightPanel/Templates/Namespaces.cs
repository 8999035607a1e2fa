// Files of the presets panel import namespaces from which they use nothing. These declarations only
// give those namespaces a type, with no members.

namespace Common.Core.Interfaces.ImageObjects
{
    /// <summary>
    /// Internal and static: the holder can't be instantiated and isn't visible outside this
    /// assembly, and with no members it carries no behaviour.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Interfaces.Tutorial.ToolTips
{
    /// <summary>
    /// Every holder here is named NamespaceHolder; the names don't clash within this file because
    /// each one sits in a different namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.ImageProcessing.Transformations
{
}

namespace Common.Infrastructure.Interfaces.ImageProcessing
{
    /// <summary>
    /// Before deleting a holder, remove the using directives that name its namespace, or make sure
    /// another type is declared in it; a using directive for a namespace the compiler can't find
    /// fails the build.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Observables
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Tasks
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Tasks.Events.EventArgs
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.Helpers.APIHelper
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.UI.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Business.Models.Filters
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Libraries.Core.Misc
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Libraries.Core.DependencyInjectionIL
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Settings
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

namespace Luminar5.Core.Special
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.Base
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.Entities.Previews.Presets
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.Exceptions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.TemplatePackage.Models
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.UserTemplates.Metadata
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.ViewModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Constants
{
    /// <summary>
    /// Once a real type is declared in one of these namespaces, its holder is no longer needed for
    /// the using directives to compile.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Helpers.Export
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.RightPanel.Templates.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Utils
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.ViewModels.DiscoveryEvents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Categories
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Dialogs
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Sorting
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.TemplateCollectionItems
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5R.ApplicationModules
{
    /// <summary>
    /// A namespace that is imported but has no types gets a block of this same form, one holder
    /// inside it.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
