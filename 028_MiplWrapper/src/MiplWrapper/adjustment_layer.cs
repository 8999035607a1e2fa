/*
 * Wraps a native adjustment layer for managed callers. AdjustmentLayerHandle is a SafeHandle that
 * owns a native holder pointer and records the GC memory pressure reported for it.
 * MiplAdjustmentLayer forwards each layer property (enabled, level, opacity, effect amount, blend
 * mode) to Module1 through the handle's op_MemberSelection. It also keeps a managed list of
 * MiplEffect objects, which it looks up by id for the effect operations. Disposing the layer
 * disposes the handle, whose ReleaseHandle frees the holder and removes the pressure.
 */
using Microsoft.Win32.SafeHandles;
using MiplWrapper;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.Security;

namespace MiplWrapper
{
    public class AdjustmentLayerHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Native holder that ReleaseHandle deletes when it is non-null and that op_MemberSelection
        /// resolves to the layer.
        /// </summary>
        protected unsafe NativeLayouts.AdjustmentLayerSharedPtr* pPtr;

        /// <summary>
        /// The exact byte count currently reported to the GC, kept so that the same amount can be
        /// removed later.
        /// </summary>
        protected ulong _gcPressure;

        [SecurityCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected override bool ReleaseHandle()
        {
          // IsInvalid is true for a handle of 0 or -1, so in that case both the deletion and the
          // pressure removal are skipped.
          if (!this.IsInvalid)
          {
            NativeLayouts.AdjustmentLayerSharedPtr* local;
            if ((local = this.pPtr) != null)
            {
              Module1.DeleteAdjustmentLayerHolder(local, 1);
            }
            // Zeroing the handle makes IsInvalid true, so a second release does nothing.
            this.handle = System.IntPtr.Zero;
            this.RemoveGCPressure();
          }
          // Reports success to the SafeHandle machinery even when there was nothing to free.
          return true;
        }

        [SecurityCritical]
        protected void RemoveGCPressure()
        {
          ulong gcPressure;
          // GC.RemoveMemoryPressure throws for values of 0 or less, so only a positive amount is
          // removed.
          if ((gcPressure = this._gcPressure) > 0)
          {
            System.GC.RemoveMemoryPressure((long)gcPressure);
          }
          // Reset so that a repeated call cannot remove the same amount twice.
          this._gcPressure = 0;
        }

        [SecurityTreatAsSafe]
        [SecurityCritical]
        public unsafe AdjustmentLayerHandle()
          : base(true)
        {
          this.pPtr = null;
          this._gcPressure = 0;
        }

        public void SetGCPressure(ulong gcPressure)
        {
          // Any earlier amount is removed first so the amounts do not add up: SetGCPressure(100)
          // followed by SetGCPressure(40) leaves 40 reported, not 140.
          this.RemoveGCPressure();
          this._gcPressure = gcPressure;
          // GC.AddMemoryPressure also rejects 0, so a zero amount only clears the pressure.
          if (gcPressure > 0)
          {
            System.GC.AddMemoryPressure((long)gcPressure);
          }
          System.GC.KeepAlive(this);
        }

        [SpecialName]
        [SecurityCritical]
        public unsafe mipl.AdjustmentLayer* op_MemberSelection()
        {
          // Resolves the holder to the raw layer pointer, which every MiplAdjustmentLayer property
          // call casts to mipl.BaseLayer*.
          mipl.AdjustmentLayer* adjustmentLayer = Module1.GetAdjustmentLayer((NativeLayouts.SizedBlock05*)this.pPtr);
          // Stops the handle from being finalized, which would free the holder, before
          // GetAdjustmentLayer has returned.
          System.GC.KeepAlive(this);
          return adjustmentLayer;
        }
    }

    public partial class MiplAdjustmentLayer : IMiplBaseLayer, System.IDisposable
    {
        private readonly AdjustmentLayerHandle _adjustmentLayer;

        /// <summary>
        /// Effects of this layer, searched linearly by id; list order gives the positions used by
        /// GetIdEffect.
        /// </summary>
        private List<MiplEffect> _effects;

        private uint _id;

        private void _InitializeInstanceFields()
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveEffect(uint idEffect)
        {
          // An unknown id returns false here without touching the list.
          MiplEffect effect = GetEffect(idEffect);
          if (effect == null)
          {
            return false;
          }
          return RemoveEffect(effect);
        }

        /// <summary>
        /// False when the effect is not one of this layer's.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveEffect(MiplEffect effect)
        {
          // List.Remove uses Equals and removes only the first match.
          bool removed = _effects.Remove(effect);
          System.GC.KeepAlive(this);
          return removed;
        }

        public MiplEffect GetEffect(uint idEffect)
        {
          // Returns the first match, so an effect with a repeated id is never reached here.
          for (int i = 0; i < _effects.Count; i++)
          {
            if (_effects[i].GetId() == idEffect)
            {
              MiplEffect effect = _effects[i];
              System.GC.KeepAlive(this);
              return effect;
            }
          }
          System.GC.KeepAlive(this);
          return null;
        }

        public uint GetIdEffect(int pos)
        {
          // A pos outside 0..Count-1 throws ArgumentOutOfRangeException from the list.
          uint id = _effects[pos].GetId();
          System.GC.KeepAlive(this);
          return id;
        }

        public void SetParameterValue(uint idEffect, string nameParameter, float value)
        {
          // An unknown id makes this setter and the optional-data setters below do nothing, with
          // no error.
          MiplEffect effect = GetEffect(idEffect);
          if (effect != null)
          {
            effect.SetParameterValue(nameParameter, value);
            System.GC.KeepAlive(this);
          }
        }

        public void SetParametersDefault()
        {
          int i = 0;
          // The guard plus do-while acts like a for loop, so an empty list does nothing.
          if (i < _effects.Count)
          {
            do
            {
              _effects[i].SetParametersDefault();
            }
            while (++i < _effects.Count);
          }
          System.GC.KeepAlive(this);
        }

        public List<IMiplParameter> GetEffectParameters(uint idEffect)
        {
          MiplEffect effect = GetEffect(idEffect);
          if (effect == null)
          {
            return null;
          }
          List<IMiplParameter> parameters = effect.GetParameters();
          System.GC.KeepAlive(this);
          return parameters;
        }

        public void SetOptionalDataParameter(uint idEffect, Dictionary<string, object> parameters)
        {
          MiplEffect effect = GetEffect(idEffect);
          if (effect != null)
          {
            effect.SetOptionalData(parameters);
            System.GC.KeepAlive(this);
          }
        }

        public void SetOptionalDataParameter(uint idEffect, string nameParameter, object optionalData)
        {
          MiplEffect effect = GetEffect(idEffect);
          if (effect != null)
          {
            effect.SetOptionalData(nameParameter, optionalData);
            System.GC.KeepAlive(this);
          }
        }

        public object GetOptionalData(uint idEffect, string nameParameter)
        {
          MiplEffect effect = GetEffect(idEffect);
          if (effect == null)
          {
            return null;
          }
          object optionalData = effect.GetOptionalData(nameParameter);
          System.GC.KeepAlive(this);
          return optionalData;
        }

        public List<IMiplParameter> GetSuggestedParameters(uint idEffect)
        {
          MiplEffect effect = GetEffect(idEffect);
          if (effect == null)
          {
            return null;
          }
          List<IMiplParameter> suggestedParameters = effect.GetSuggestedParameters();
          System.GC.KeepAlive(this);
          return suggestedParameters;
        }

        public virtual uint GetId()
        {
          return _id;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public virtual bool IsEnabled()
        {
          bool enabled;
          // Each property call casts the adjustment-layer pointer to mipl.BaseLayer* for the
          // shared layer functions, then keeps this object alive until the native call has
          // finished.
          enabled = Module1.GetLayerEnabled((mipl.BaseLayer*)_adjustmentLayer.op_MemberSelection());
          System.GC.KeepAlive(this);
          return enabled;
        }

        unsafe public virtual void SetEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
        {
          Module1.SetLayerEnabled((mipl.BaseLayer*)_adjustmentLayer.op_MemberSelection(), enabled);
          System.GC.KeepAlive(this);
        }

        unsafe public virtual uint GetLevel()
        {
          uint level;
          // The native level is converted to uint for the interface.
          level = (uint)Module1.GetLayerLevel((mipl.BaseLayer*)_adjustmentLayer.op_MemberSelection());
          System.GC.KeepAlive(this);
          return level;
        }

        unsafe public virtual float GetOpacity()
        {
          float opacity;
          opacity = Module1.GetLayerOpacity((mipl.BaseLayer*)_adjustmentLayer.op_MemberSelection());
          System.GC.KeepAlive(this);
          return opacity;
        }

        unsafe public virtual void SetOpacity(float opacity)
        {
          Module1.SetLayerOpacity((mipl.BaseLayer*)_adjustmentLayer.op_MemberSelection(), opacity);
          System.GC.KeepAlive(this);
        }

        unsafe public virtual float GetEffectAmount()
        {
          float amount;
          amount = Module1.GetLayerEffectAmount((mipl.BaseLayer*)_adjustmentLayer.op_MemberSelection());
          System.GC.KeepAlive(this);
          return amount;
        }

        unsafe public virtual void SetEffectAmount(float amount)
        {
          Module1.SetLayerEffectAmount((mipl.BaseLayer*)_adjustmentLayer.op_MemberSelection(), amount);
          System.GC.KeepAlive(this);
        }

        unsafe public virtual MiplBlendMode GetBlendMode()
        {
          MiplBlendMode blendMode;
          // The cast maps by numeric value, so MiplBlendMode and mipl.BlendModeType must keep
          // matching values; SetBlendMode relies on the same rule.
          blendMode = (MiplBlendMode)Module1.GetLayerBlendMode((mipl.BaseLayer*)_adjustmentLayer.op_MemberSelection());
          System.GC.KeepAlive(this);
          return blendMode;
        }

        unsafe public virtual void SetBlendMode(MiplBlendMode blendMode)
        {
          mipl.BlendModeType nativeBlendMode = (mipl.BlendModeType)blendMode;
          Module1.SetLayerBlendMode((mipl.BaseLayer*)_adjustmentLayer.op_MemberSelection(), nativeBlendMode);
          System.GC.KeepAlive(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
          // The class has no finalizer, so the handle is disposed only on this path; otherwise it
          // is left to its own SafeHandle finalizer.
          if (disposing)
          {
            _adjustmentLayer.Dispose();
          }
        }

        public void Dispose()
        {
          Dispose(true);
          // Nothing remains for a finalizer to do once Dispose(true) has run.
          System.GC.SuppressFinalize(this);
          System.GC.KeepAlive(this);
        }
    }
}
