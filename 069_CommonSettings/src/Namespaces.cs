// Some files import a namespace of this assembly from which they use nothing. This declaration only
// gives the namespace a type, with no members.
namespace Common.Settings.Helpers
{
    internal static class NamespaceHolder
    {
    }
}
