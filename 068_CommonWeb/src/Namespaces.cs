// Some files import namespaces of this assembly from which they use nothing. This declaration only
// gives the namespace a type, with no members.
namespace Common.Web.ImageProviders
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.Exstensions
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Web.Extensions
{
    internal static class NamespaceHolder
    {
    }
}
