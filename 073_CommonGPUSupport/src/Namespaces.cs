// The editor core's layers manager imports this assembly's namespace and uses nothing from it.
// This declaration only gives the namespace a type, with no members.
namespace Common.GPUSupport
{
    internal static class NamespaceHolder
    {
    }
}
