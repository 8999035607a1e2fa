// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Common.Brush.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Brush.Interfaces.Layers
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Brush.Managers
{
    internal static class NamespaceHolder
    {
    }
}
