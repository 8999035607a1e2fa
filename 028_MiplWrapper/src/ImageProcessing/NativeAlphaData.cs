using System;
using Microsoft.Win32.SafeHandles;

namespace ImageProcessing
{
    /// <summary>
    /// Owns the alpha channel of a rendered image in engine memory; releasing the handle frees it.
    /// </summary>
    public class NativeAlphaData : SafeHandleZeroOrMinusOneIsInvalid
    {
        public NativeAlphaData(IntPtr data)
            : base(true)
        {
            SetHandle(data);
        }

        public IntPtr Data => handle;

        protected override unsafe bool ReleaseHandle()
        {
            Module1.FreeBuffer((void*)handle);
            handle = IntPtr.Zero;
            return true;
        }
    }
}
