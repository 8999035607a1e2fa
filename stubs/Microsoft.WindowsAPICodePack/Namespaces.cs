// Stand-in for the Windows API code pack. Some files import its Taskbar and Dialogs namespaces and
// call nothing in them; these declarations only give the namespaces a type, with no members.
namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class TaskbarManager
    {
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class CommonOpenFileDialog
    {
    }
}
