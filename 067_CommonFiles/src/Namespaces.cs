// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Common.Files.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Files.Extensions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Files.Models.FileSystemWatcherEvents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Files.FileWrapper
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Files.Analytics
{
    internal static class NamespaceHolder
    {
    }
}
