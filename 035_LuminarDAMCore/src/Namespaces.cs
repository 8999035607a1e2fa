// The import dialog's folder entry imports a namespace of this assembly from which it uses nothing.
// This declaration only gives that namespace a type, with no members.
namespace Luminar.DAM.Core.Factories
{
    internal static class NamespaceHolder
    {
    }
}
