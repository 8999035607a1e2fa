// Files of this part import these namespaces and use nothing from them; no file of the program
// declares anything there.
namespace Common.Notification.Lawyer { }
namespace Common.PictureRepresenter.Implementations.OpenCL.Stamp { }
namespace Common.PictureRepresenter.Implementations.OpenCL.Clone { }
namespace Common.PictureRepresenter.Implementations.OpenCL.Adapters { }
namespace Common.PictureObjectModel.History { }
namespace Common.PictureObjectModel.Containers { }
namespace Common.PictureObjectModel.FileOperations.Exports { }
namespace Common.PictureModelsContainers.MiCoW { }
namespace Common.Plugin.Containers { }
namespace Common.CropComponent.Implementations { }
namespace Common.NavigationControl.Implementation.States { }
namespace Common.NavigationControl.States { }
namespace Common.Core.Extentions { }
namespace Common.Core.DialogServices { }
namespace Common.Core.Commands { }
namespace Common.CredentialsProviders { }
namespace Common.Infrastructure.ExportDialog { }
namespace Common.Infrastructure.PictureObjectModel { }
namespace Luminar.Core.Models.ChannelMixer { }
namespace Luminar.Core.Models.Modes { }
namespace Luminar.Core.Containers { }
namespace Common.Core.Resources { }
namespace Common.Core.Storages.Settings { }
namespace Luminar.Core.Resources { }
namespace Common.Infrastructure.Wrappers { }
namespace Common.Core.Storages.History { }

namespace Luminar.Core.Filters
{
    /// <summary>
    /// Empty internal class that gives Luminar.Core.Filters a declared type, unlike the bare
    /// namespace declarations above; it has no members.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Core.Models.ColorCorrection
{
    /// <summary>
    /// The same empty holder for Luminar.Core.Models.ColorCorrection; because it is internal, it is
    /// not visible outside its assembly.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Core.Preview.Interface
{
    /// <summary>
    /// The same empty holder for Luminar.Core.Preview.Interface; as a static class it can have no
    /// instances, and with no members it offers nothing to call.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
