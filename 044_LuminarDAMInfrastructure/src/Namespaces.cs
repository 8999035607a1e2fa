// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Luminar.DAM.Infrastructure.Services.ExifTool
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Infrastructure.TransferModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Infrastructure.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Infrastructure.Enums.DatabaseErrors
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Infrastructure.FolderWatch
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Infrastructure.Galleries
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Infrastructure.Trial
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Infrastructure.Trial.Enums
{
    internal static class NamespaceHolder
    {
    }
}
