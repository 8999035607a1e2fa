// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Common.UI.Commands
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.UI.Dialogs
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.UI.Extensions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.UI.DocumentsSorters
{
    internal static class NamespaceHolder
    {
    }
}
