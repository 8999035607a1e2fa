using System;
using Microsoft.Win32.SafeHandles;

namespace ImageProcessing
{
    /// <summary>
    /// Owns the pixels of a rendered image in engine memory; releasing the handle frees it.
    /// </summary>
    public class NativeImageData : SafeHandleZeroOrMinusOneIsInvalid
    {
        public NativeImageData(IntPtr data)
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
