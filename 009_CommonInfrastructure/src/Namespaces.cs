// Some files of the editor core import namespaces of this assembly from which they use nothing.
// These declarations only give those namespaces a type, with no members.
namespace Common.Infrastructure.Logics.Cancellation
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Json
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Models.LUTCollection
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Utils
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Hotkeys
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.ServiceLocation
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.FilterCommon
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.IoC
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Common.Converter
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Events.EditingEvents
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Constants
{
    internal static class NamespaceHolder
    {
    }
}
