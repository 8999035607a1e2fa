// BaseInjectionModel (054) imports this namespace and uses nothing of it. This declaration only gives
// the namespace a type, with no members.
namespace Common.Core.Models.Color
{
    internal static class NamespaceHolder
    {
    }
}
