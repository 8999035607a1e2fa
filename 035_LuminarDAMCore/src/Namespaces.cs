// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.
namespace Luminar.DAM.Core.Extensions.Exceptions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Factories
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.App
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Services.Files
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Services.ImageLoading
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Services.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Containers.NodeContainers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Selectors
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Models.Import
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Utils.Extensions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Events.ImagesModule
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Extensions.Modules
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Views.Dialogs
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Interfaces.Actions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Interfaces.Dialogs
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Models.Import.Dialogs
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Interfaces.Nodes
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Documents
{
    internal static class NamespaceHolder
    {
    }
}


namespace Luminar.DAM.Core.Models.Extensions.MVVMContainers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Models.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Messages.Analytics
{
    internal static class NamespaceHolder
    {
    }
}
