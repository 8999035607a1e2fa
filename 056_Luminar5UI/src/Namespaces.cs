// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge.TonemapViewModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Services.Overlays
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Extensions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.EditFactories
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.FiltersModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Layers.Parameters
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Layers.Smart
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Masks
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Industry
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Common
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Layers.Smart.AI
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Masks.MaskTools
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Masks.MaskTools.Brush
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interactions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Extensions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Shortcuts
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.MainOptimizations
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Common.Errors
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Pictures
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Tracking
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Mediators.Navigation
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Gallery.Services.Picture
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Infrastructure.ViewModels.BrowserQuick
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Notifications.ViewModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace LuminarAI.Core.Models.SpecialOffers
{
    internal static class NamespaceHolder
    {
    }
}

namespace LuminarAI.UI.ViewModels.FileMenu
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar4.Filters.Types
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Licensing
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Native
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Command
{
}

namespace Common.Infrastructure.Events.Menu
{
}

namespace Common.Infrastructure.Localization.Interface
{
}

namespace Common.Infrastructure.Translation
{
}

namespace Common.Localizer.Extensions
{
}

namespace Common.Web.Dialogs.Activation
{
}
