// The layers panel imports a namespace of this assembly from which it uses nothing. This
// declaration only gives that namespace a type, with no members.
namespace Luminar.Layers.Constants
{
    internal static class NamespaceHolder
    {
    }
}
