/*
 * Owns a native mask image through a SafeHandle and carries the mask-emptiness values.
 * MaskImageHandle keeps the native holder and the GC memory pressure reported for it.
 * ReleaseHandle deletes the holder once, for a valid handle, and removes the pressure.
 * op_MemberSelection resolves the holder to the raw mask pointer while keeping the handle alive.
 * SetGCPressure always clears the earlier amount before it reports a new one.
 */
using Microsoft.Win32.SafeHandles;
using MiplWrapper;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System;
using System.Security;

namespace MiplWrapper
{
    public class MiplMaskEmptyParameters
    {
        public bool IsMaskEmpty;

        public float MaskEmptyPart;
    }

    public class MaskImageHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Native holder that ReleaseHandle deletes and that op_MemberSelection resolves.
        /// </summary>
        protected unsafe NativeLayouts.MaskImageSharedPtr* pPtr;

        protected ulong _gcPressure;

        [SecurityCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected override bool ReleaseHandle()
        {
          // Handles of 0 or -1 skip cleanup; setting the handle to zero afterwards makes a repeat
          // call do nothing.
          if (!this.IsInvalid)
          {
            NativeLayouts.MaskImageSharedPtr* local;
            if ((local = this.pPtr) != null)
            {
              Module1.DeleteMaskImageHolder(local, 1);
            }
            this.handle = System.IntPtr.Zero;
            this.RemoveGCPressure();
          }
          return true;
        }

        [SecurityCritical]
        protected void RemoveGCPressure()
        {
          ulong gcPressure;
          // The GC rejects values of 0 or less, so only a positive amount is removed.
          if ((gcPressure = this._gcPressure) > 0)
          {
            System.GC.RemoveMemoryPressure((long)gcPressure);
          }
          this._gcPressure = 0;
        }

        [SecurityCritical]
        [SecurityTreatAsSafe]
        public unsafe MaskImageHandle()
          : base(true)
        {
          this.pPtr = null;
          this._gcPressure = 0;
        }

        public void SetGCPressure(ulong gcPressure)
        {
          // Replaces the earlier amount instead of adding to it.
          this.RemoveGCPressure();
          this._gcPressure = gcPressure;
          if (gcPressure > 0)
          {
            System.GC.AddMemoryPressure((long)gcPressure);
          }
          System.GC.KeepAlive(this);
        }

        [SpecialName]
        [SecurityCritical]
        public unsafe mipl.MaskImage* op_MemberSelection()
        {
          mipl.MaskImage* maskImage;
          maskImage = Module1.GetMaskImage((NativeLayouts.SizedBlock51*)this.pPtr);
          // Keeps the handle from being released before GetMaskImage has returned.
          System.GC.KeepAlive(this);
          return maskImage;
        }
    }
}
