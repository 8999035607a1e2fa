// BaseInjectionModel (054) imports this namespace and uses nothing of it. This declaration only gives
// the namespace a type, with no members.
namespace Luminar.DAM.Core.Interfaces.Core.BatchProcessing
{
    internal static class NamespaceHolder
    {
    }
}
