// The looks panel's model imports Common.Core.Services.Filters, from which it uses nothing. Declared
// in the editor core, that namespace would hide the Filters enum from the core's own services, so it
// is given a type here, with no members.
namespace Common.Core.Services.Filters
{
    internal static class NamespaceHolder
    {
    }
}
