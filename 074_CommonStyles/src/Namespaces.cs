// Some files import namespaces of this assembly from which they use nothing. This declaration only
// gives the namespace a type, with no members.

namespace Common.Styles.Control
{
    internal static class NamespaceHolder
    {
    }
}
