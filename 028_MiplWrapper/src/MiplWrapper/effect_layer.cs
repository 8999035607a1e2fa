/*
 * Wraps a native image layer for managed callers, in the same shape as the adjustment-layer
 * wrapper but without an effect list. ImageLayerHandle owns the native holder and its reported GC
 * pressure; ReleaseHandle deletes the holder once and clears the pressure. MiplImageLayer resolves
 * the layer through op_MemberSelection on every call and forwards enabled, level, opacity, effect
 * amount and blend mode to the shared Module1 layer functions. Disposing MiplImageLayer disposes
 * the handle.
 */
using Microsoft.Win32.SafeHandles;
using MiplWrapper;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System;
using System.Security;

namespace MiplWrapper
{

    public class ImageLayerHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Native holder that ReleaseHandle deletes and that op_MemberSelection resolves to the
        /// image layer.
        /// </summary>
        protected unsafe NativeLayouts.ImageLayerSharedPtr* pPtr;

        /// <summary>
        /// Byte count currently reported to the GC for this handle.
        /// </summary>
        protected ulong _gcPressure;

        [SecurityCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected override bool ReleaseHandle()
        {
          // Handles of 0 or -1 skip deletion and pressure removal.
          if (!this.IsInvalid)
          {
            NativeLayouts.ImageLayerSharedPtr* local;
            if ((local = this.pPtr) != null)
            {
              Module1.DeleteImageLayerHolder(local, 1);
            }
            // Zeroing the handle makes later release calls do nothing.
            this.handle = System.IntPtr.Zero;
            this.RemoveGCPressure();
          }
          return true;
        }

        [SecurityCritical]
        protected void RemoveGCPressure()
        {
          ulong gcPressure;
          if ((gcPressure = this._gcPressure) > 0)
          {
            // Only a positive amount is removed, because the GC rejects values of 0 or less.
            System.GC.RemoveMemoryPressure((long)gcPressure);
          }
          this._gcPressure = 0;
        }

        [SecurityTreatAsSafe]
        [SecurityCritical]
        public unsafe ImageLayerHandle()
          : base(true)
        {
          this.pPtr = null;
          this._gcPressure = 0;
        }

        public void SetGCPressure(ulong gcPressure)
        {
          // Replaces rather than adds: an earlier 100 followed by 40 leaves 40 reported.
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
        public unsafe mipl.ImageLayer* op_MemberSelection()
        {
          // Resolves the holder to the raw image-layer pointer that the property calls use.
          mipl.ImageLayer* imageLayer = Module1.GetImageLayer((NativeLayouts.SizedBlock38*)this.pPtr);
          System.GC.KeepAlive(this);
          return imageLayer;
        }
    }

	public class MiplImageLayer : IMiplBaseLayer, System.IDisposable
    {
		/// <summary>
		/// Owning handle; every property call goes through it, and Dispose releases it.
		/// </summary>
		private readonly ImageLayerHandle _imageLayer;
    
		private uint _id;
	
		private void _InitializeInstanceFields()
		{
		}

        public virtual uint GetId()
        {
          return _id;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public virtual bool IsEnabled()
        {
          bool enabled;
          // Cast to mipl.BaseLayer* so the generic layer getters and setters can be used;
          // KeepAlive holds this object until the native call returns.
          enabled = Module1.GetLayerEnabled((mipl.BaseLayer*)_imageLayer.op_MemberSelection());
          System.GC.KeepAlive(this);
          return enabled;
        }

        unsafe public virtual void SetEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
        {
          Module1.SetLayerEnabled((mipl.BaseLayer*)_imageLayer.op_MemberSelection(), enabled);
          System.GC.KeepAlive(this);
        }

        unsafe public virtual uint GetLevel()
        {
          uint level;
          level = (uint)Module1.GetLayerLevel((mipl.BaseLayer*)_imageLayer.op_MemberSelection());
          System.GC.KeepAlive(this);
          return level;
        }

        unsafe public virtual float GetOpacity()
        {
          float opacity;
          opacity = Module1.GetLayerOpacity((mipl.BaseLayer*)_imageLayer.op_MemberSelection());
          System.GC.KeepAlive(this);
          return opacity;
        }

        unsafe public virtual void SetOpacity(float opacity)
        {
          Module1.SetLayerOpacity((mipl.BaseLayer*)_imageLayer.op_MemberSelection(), opacity);
          System.GC.KeepAlive(this);
        }

        unsafe public virtual float GetEffectAmount()
        {
          float amount;
          amount = Module1.GetLayerEffectAmount((mipl.BaseLayer*)_imageLayer.op_MemberSelection());
          System.GC.KeepAlive(this);
          return amount;
        }

        unsafe public virtual void SetEffectAmount(float amount)
        {
          Module1.SetLayerEffectAmount((mipl.BaseLayer*)_imageLayer.op_MemberSelection(), amount);
          System.GC.KeepAlive(this);
        }

        unsafe public virtual MiplBlendMode GetBlendMode()
        {
          MiplBlendMode blendMode;
          // The enum cast maps by numeric value, so both blend-mode enums must keep the same
          // values.
          blendMode = (MiplBlendMode)Module1.GetLayerBlendMode((mipl.BaseLayer*)_imageLayer.op_MemberSelection());
          System.GC.KeepAlive(this);
          return blendMode;
        }

        unsafe public virtual void SetBlendMode(MiplBlendMode blendMode)
        {
          mipl.BlendModeType nativeBlendMode = (mipl.BlendModeType)blendMode;
          Module1.SetLayerBlendMode((mipl.BaseLayer*)_imageLayer.op_MemberSelection(), nativeBlendMode);
          System.GC.KeepAlive(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
          // Only an explicit Dispose releases the handle here; otherwise the SafeHandle finalizer
          // does.
          if (disposing)
          {
            _imageLayer.Dispose();
          }
        }

        public void Dispose()
        {
          Dispose(true);
          System.GC.SuppressFinalize(this);
          System.GC.KeepAlive(this);
        }
    }
}
