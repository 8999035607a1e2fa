// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge.TonemapViewModels
{
    /// <summary>
    /// Spelled HDRMerge, unlike the HdrMerge views namespace; the two spellings are separate
    /// namespaces and each needs its own declaration.
    /// </summary>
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
    /// <summary>
    /// Code in any namespace under Common that names something called Extensions, imported by a
    /// file-level using, finds this namespace first, because members of an enclosing namespace are
    /// searched before the file's imports.
    /// </summary>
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
    /// <summary>
    /// Inside Common.Web, the simple name Events now means this namespace, ahead of anything of
    /// that name brought in by a file-level using.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Industry
{
    /// <summary>
    /// Like the others, internal and static, so the holder is not visible outside this assembly.
    /// </summary>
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
    /// <summary>
    /// A using names exactly one namespace. Importing Common.Core.Models.Masks does not import
    /// MaskTools or MaskTools.Brush, so a file needs a directive for each, and each resolves
    /// through its own holder.
    /// </summary>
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
    /// <summary>
    /// Costs nothing at run time beyond one empty type in the assembly's metadata.
    /// </summary>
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
    /// <summary>
    /// This also declares Common.Core.Common, the namespace of the library file's first holder. The
    /// two holders sit in different namespaces, so they do not clash.
    /// </summary>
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
    /// <summary>
    /// Inside Luminar5.UI, the simple name Licensing now means this namespace, ahead of any
    /// Licensing reached through a file-level using.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Native
{
    /// <summary>
    /// Inside Luminar5.UI, a name beginning with Native. resolves here first. The same shadowing
    /// holds for every namespace declared in these two files, within its parent namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}


// The editor panels' files import these namespaces too and use nothing from them; no file of the
// program declares anything there.
namespace Common.Core.DTO.Brush { }
namespace Common.Core.Events.EventArgs { }
namespace Common.Core.Events.FiltersCommandEvents { }
namespace Common.Core.Helpers.Development { }
namespace Common.Core.Images.Converter { }
namespace Common.Core.Images.ImageFile { }
namespace Common.Core.Interfaces.Base { }
namespace Common.Core.Messages { }
namespace Common.Core.Models.Argument { }
namespace Common.Core.Models.Shortcuts { }
namespace Common.Core.Ui { }
namespace Common.Cursors.Instruments.CloneStamp { }
namespace Common.DodgeBurn.ViewModels { }
namespace Common.IO { }
namespace Common.ImageProcessing.Composer { }
namespace Common.ImageProcessing.ImageComposer { }
namespace Common.ImageProcessing.Layers { }
namespace Common.ImageProcessing.Layers.Edits { }
namespace Common.Infrastructure.Base { }
namespace Common.Infrastructure.Base.Events { }
namespace Common.Infrastructure.Common.ApplicationProgress.Helpers.Tasks.New { }
namespace Common.Infrastructure.Common.Managers { }
namespace Common.Infrastructure.Common.Providers.Filters { }
namespace Common.Infrastructure.Effects.GroupEffects.Models.Base { }
namespace Common.Infrastructure.EventAggregatorMessages.Catalog { }
namespace Common.Infrastructure.EventAggregatorMessages.Infrastructure { }
namespace Common.Infrastructure.EventAggregatorMessages.Mask { }
namespace Common.Infrastructure.EventAggregatorMessages.Panels { }
namespace Common.Infrastructure.EventAggregatorMessages.View { }
namespace Common.Infrastructure.Events.ImageEvents { }
namespace Common.Infrastructure.Events.ModelEvents { }
namespace Common.Infrastructure.ImageProcessing.Dto { }
namespace Common.Infrastructure.Interfaces.Commands { }
namespace Common.Infrastructure.Interfaces.Extensions { }
namespace Common.Infrastructure.Layers { }
namespace Common.Infrastructure.Logics.Development { }
namespace Common.Infrastructure.Managers.DirectoriesManager { }
namespace Common.Infrastructure.Models.Edits.Interfaces.AdjustmentLogics { }
namespace Common.Infrastructure.PipeMessage.Logger { }
namespace Common.Infrastructure.Pipeline.Mask { }
namespace Common.Infrastructure.RenderServer { }
namespace Common.MVVM.Interfaces { }
namespace Common.MVVM.ViewModels { }
namespace Common.UI.Controls.UIElements { }
namespace Common.UI.ImageCollections.Models { }
namespace Common.UI.ImagesGrid { }
namespace Common.Utility { }
namespace Common.Utility.Extensions { }
namespace ImageOperations.Wrapper { }
namespace Luminar.Core.Containers.AllCatalog { }
namespace Luminar.Tools { }
namespace Luminar5.Core.ApplicationModes.Interfaces { }
namespace Luminar5.Core.Filters.Factories.Filters { }
namespace Luminar5.Core.Masking.Models { }
namespace Luminar5.Core.Masking.Tools { }
namespace Luminar5.Styles.Controls.Move { }
namespace Luminar5.UI.L5ApplicationState { }
namespace Luminar5.UI.RightPanel.Filters.Interfaces { }
namespace Luminar5.UI.RightPanel.ViewModels { }
namespace Luminar5.UI.Utils.Messages.Render { }
namespace Luminar5.UI.ViewModels.PreviewsControl { }
namespace Luminar5.UI.ViewModels.RightPanel.Adjustments { }
namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Editor { }
namespace Luminar5.UI.ViewModels.RightPanel.Tabs.ButtonTabs { }
namespace UICommon.Settings { }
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

namespace Luminar.DAM.Library.Enums
{
}

namespace Luminar.DAM.Library.ViewModels.SmartSearch
{
}

namespace Luminar.DAM.Library.ViewModels.Versions
{
}

namespace Luminar5.UI.Views.LeftPanel
{
}

namespace Common.Styles.Controls
{
}

namespace Luminar5.UI.ViewModels.Generative
{
}
