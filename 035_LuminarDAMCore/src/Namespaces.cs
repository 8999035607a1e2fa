// The import dialog's folder entry imports a namespace of this assembly from which it uses nothing.
// This declaration only gives that namespace a type, with no members.
namespace Luminar.DAM.Core.Factories
{
    internal static class NamespaceHolder
    {
    }
}

// The catalogue's containers wait outside the build; files that import their namespace and use
// nothing from it yet build meanwhile.
namespace Luminar.DAM.Core.Containers
{
    internal static class NamespaceHolder
    {
    }
}
