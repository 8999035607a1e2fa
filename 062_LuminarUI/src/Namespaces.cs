// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.
namespace Luminar.UI.Models.Navigation
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.SharedModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.PanoramaServices
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Windows
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.PanoramaServices.Interfaces
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.ViewModels.Previews
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Controls
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Views.Screens
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Presenter
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.ViewModels.Onboarding.Scenarios
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Infrastructure.Logics.EventsAggregator
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.AdornerPanel
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Controls.DiscoverabilityTip
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Events
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.Models.Menu
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.RightPanel
{
    internal static class NamespaceHolder
    {
    }
}

namespace Luminar.UI.RightPanel.ViewModels
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.Files.Enums
{
    internal static class NamespaceHolder
    {
    }
}

// Declared with no type, so that the namespace stays inside this part: a type here would put a
// Luminar5.Common namespace before 056's Common.* imports.
namespace Luminar5.Common.Hand
{
}
