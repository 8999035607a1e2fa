// The mask tools import namespaces of this assembly from which they use nothing.
// These declarations only give those namespaces a type, with no members.
namespace Common.ImageProcessing.Common
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.ImageProcessing.Masking
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.ImageProcessing.PipelineServices
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.ImageProcessing.PipelineServices.Abstract
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.ImageProcessing.Processing
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.ImageProcessing.Common.LayerDetection
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.ImageProcessing.Parameters.PropertyDescriptor
{
    internal static class NamespaceHolder
    {
    }
}
