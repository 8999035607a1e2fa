// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.
namespace Common.Erase.Brush.Base.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Erase.BrushFactory
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Erase.Presenters.Base.Events
{
    internal static class NamespaceHolder
    {
    }
}
