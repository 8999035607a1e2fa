// The image composer imports a namespace of this assembly from which it uses nothing. This
// declaration only gives that namespace a type, with no members.

namespace Common.Image.Events
{
    internal static class NamespaceHolder
    {
    }
}
