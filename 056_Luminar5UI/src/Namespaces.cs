// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge.TonemapViewModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.UI.Services.Overlays
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Extensions
{
    internal static class NamespaceHolder
    {
    }
}
