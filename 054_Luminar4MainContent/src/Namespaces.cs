// Some files import namespaces from which they use nothing. These declarations only give those
// namespaces a type, with no members.
namespace Luminar.Base.UIRoles
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar4.MainContent.Loggers
{
    internal static class NamespaceHolder
    {
    }
}

namespace LuminarAI.EducationCenter
{
    internal static class NamespaceHolder
    {
    }
}

// DialogMediatorCommandManager imports this namespace and uses nothing of it.
namespace Common.Infrastructure.Interfaces.Commands { }

// AccessibleImageMenuItems imports this namespace and uses nothing of it.
namespace Common.Infrastructure.OldInterfaces { }
