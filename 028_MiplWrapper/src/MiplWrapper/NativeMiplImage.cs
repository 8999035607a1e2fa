/*
 * Ties an engine image pointer to a SafeHandle, so releasing or finalizing the handle frees the
 * image through DestroyImage; a null pointer makes the handle invalid, and nothing is freed.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace MiplWrapper
{
    /// <summary>
    /// Owns an image the engine has read; releasing the handle frees the engine image.
    /// </summary>
    public class NativeMiplImage : SafeHandleZeroOrMinusOneIsInvalid
    {
        protected unsafe mipl.Image* pPtr;

        public unsafe NativeMiplImage(mipl.Image* image)
            : base(true)
        {
            pPtr = image;
            SetHandle((IntPtr)image);
        }

        protected override unsafe bool ReleaseHandle()
        {
            if (pPtr != null)
                Module1.DestroyImage(pPtr);
            // After release, op_MemberSelection returns null instead of the freed pointer.
            pPtr = null;
            handle = IntPtr.Zero;
            return true;
        }

        public unsafe mipl.Image* op_MemberSelection()
        {
            mipl.Image* result = pPtr;
            // Keeps this handle alive until the pointer is read; callers such as GetImageData keep
            // the owner alive while they use it.
            GC.KeepAlive(this);
            return result;
        }
    }
}
