// Some views import a namespace that no assembly below this one declares, and use nothing from
// it. This declaration only gives that namespace a type, with no members.
namespace Sydalin.UI.Managers
{
    internal static class NamespaceHolder
    {
    }
}

// The web pages manager imports these and uses nothing of them.
namespace DbCore.Helpers { }
namespace Luminar.DAM.Gallery.Managers { }
namespace Common.WebBrowser.Data { }
