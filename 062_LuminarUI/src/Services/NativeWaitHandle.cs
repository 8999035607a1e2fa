using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Luminar.UI.Services
{
    /// <summary>Adapts a native win32 event HANDLE to a WaitHandle. RegisterWaitForSingleObject needs a WaitHandle</summary>
    internal sealed class NativeWaitHandle : WaitHandle
    {
        public NativeWaitHandle(nint handle)
        {
            // ownsHandle false: disposing this wrapper never closes the event, so the owner must
            // keep it open while waits are registered.
            SafeWaitHandle = new SafeWaitHandle(handle, ownsHandle: false);
        }
    }
}
