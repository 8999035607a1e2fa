// A file imports a namespace of this assembly from which it uses nothing. This declaration only
// gives that namespace a type, with no members.
namespace DBCoreWinWrapper.Cloud
{
    internal static class NamespaceHolder
    {
    }
}
