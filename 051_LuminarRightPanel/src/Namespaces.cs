// The edits tab imports namespaces from which it uses nothing; no part declares them. These
// declarations only give those namespaces a type, with no members.
namespace Common.Infrastructure.Common.Instruments
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.ImageComposerEvents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.UpdateEvents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Interfaces.Tabs
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Tabs.Legacy
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Tools.Favorites
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Settings.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}
