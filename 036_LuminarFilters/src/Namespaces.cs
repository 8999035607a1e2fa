// Some files of this part import namespaces of this assembly from which they use nothing. These
// declarations only give those namespaces a type, with no members.
namespace Luminar.Filters.Consts
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.Dto.Data
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.Base
{
    internal static class NamespaceHolder
    {
    }
}
