// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.
namespace Luminar.Styles.Models
{
    internal static class NamespaceHolder
    {
    }
}
