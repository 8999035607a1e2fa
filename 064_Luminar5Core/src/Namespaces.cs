// Some files of the core import namespaces of this assembly from which they use nothing. These
// declarations only give those namespaces a type, with no members.
namespace LuminarAI.Core.Models
{
    internal static class NamespaceHolder
    {
    }
}

namespace LuminarAI.Core.Filters.PixelMath
{
    internal static class NamespaceHolder
    {
    }
}

namespace LuminarAI.Messages.TutorialMessages
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.Photos
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.Photos.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.Models.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.Deserializing.Configs.DataModels.TemplatesConfig
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Templates.Categories
{
    internal static class NamespaceHolder
    {
    }
}

namespace LuminarAI.Core.Filters.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Resources.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar5.Core.Overlays.Providers
{
    internal static class NamespaceHolder
    {
    }
}

namespace LuminarAI.Messages.ToolsMessages
{
    internal static class NamespaceHolder
    {
    }
}
