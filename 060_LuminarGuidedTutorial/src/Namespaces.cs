// The tutorials' page names the catalogue's events as DAMEvents, the namespace they stand in.
global using DAMEvents = Luminar.DAM.Core.DAMEvents;

// The tutorial launcher imports this namespace and uses nothing of it. This declaration only gives
// the namespace a type, with no members; it stands here, where its only user is.
namespace Common.Infrastructure.Dialogs
{
    internal static class NamespaceHolder
    {
    }
}
