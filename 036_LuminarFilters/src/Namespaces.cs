// Some files of this part import namespaces of this assembly from which they use nothing. These
// declarations only give those namespaces a type, with no members.
namespace Luminar.Filters.Consts
{
    /// <summary>
    /// Internal, static and empty, so it cannot be instantiated and is not visible outside this
    /// assembly. A using directive naming a namespace that no code declares fails to compile, and
    /// this type is enough to make the namespace exist.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.Base
{
    /// <summary>
    /// Every holder has the same name but lives in a different namespace, so they are distinct
    /// types and do not clash.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.Models.Analytics
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.Logics
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.Tools.MoveTexture
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.Attributes
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.Enums
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.ViewModels.HSL
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.ViewModels.Filters.Parameters
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Browser.Interfaces
{
    /// <summary>
    /// Namespaces named like those of other libraries are declared here too. A namespace can span
    /// assemblies, so this only adds an internal type to it and leaves any types other assemblies
    /// put there unchanged.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Catalogs.Localizer.Enums
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Catalogs.Models
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Editor.Profiles.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.MacAppStore
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.DiscoverPhotoProject.Enums
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.DAM.Core.Interfaces.UIProxy
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.DiscoverPhotoProject.TransferModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Effects
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Core.Models.Filters
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.Models.Heals
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.Filters.DataModels.Enums
{
    /// <summary>
    /// A holder is no longer needed once any other type in this assembly is declared in the same
    /// namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
