// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Luminar4.Filters.Models.Binary
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar4.Filters.ViewModels.Binary
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar4.Filters.ViewModels.UtilsViewModel
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar4.Filters.Helpers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar4.Filters.ViewModels.Textures.DocumentInfo
{
    internal static class NamespaceHolder
    {
    }
}
