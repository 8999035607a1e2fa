// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Common.Filters.ViewModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Filters.Enums
{
    internal static class NamespaceHolder
    {
    }
}
