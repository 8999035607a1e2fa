// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Common.Imaging.MipImaging
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Imaging.MipImaging.Model
{
    internal static class NamespaceHolder
    {
    }
}
