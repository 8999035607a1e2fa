// Some files import namespaces of this assembly from which they use nothing. This declaration only
// gives the namespace a type, with no members.

namespace Luminar.DAM.Library.CapturesAlbum
{
    internal static class NamespaceHolder
    {
    }
}

// Imported by the marketplace node, which uses nothing of it.
namespace Luminar.DAM.Infrastructure.Factories { }
