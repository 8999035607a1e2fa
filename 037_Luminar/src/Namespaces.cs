// Some views import a namespace that no assembly below this one declares, and use nothing from
// it. This declaration only gives that namespace a type, with no members.
namespace Sydalin.UI.Managers
{
    internal static class NamespaceHolder
    {
    }
}
