// Some files import namespaces of this assembly from which they use nothing. These declarations
// only give those namespaces a type, with no members.

namespace Common.MVVM.Mvvm
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.MVVM.ViewModel.Customer
{
    internal static class NamespaceHolder
    {
    }
}

namespace Common.MVVM.Threads
{
    internal static class NamespaceHolder
    {
    }
}
