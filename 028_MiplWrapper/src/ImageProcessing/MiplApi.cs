using Common.ImageProcessing.Primitives;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ImageProcessing
{
    internal unsafe class MiplApi : IDisposable
    {
        /// <summary>
        /// Raw native pointer owned by this instance. It is null after release, and every wrapper
        /// method passes it to the engine unchecked, so no command should be issued after Dispose.
        /// </summary>
        private mipl.Composer* _miplApi;

        public virtual event Action ImageDataChanged;

        /// <summary>
        /// Creates the engine composer that this instance owns until it is disposed.
        /// </summary>
        public MiplApi()
        {
            _miplApi = Module1.CreateComposer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            // KeepAlive holds this object reachable until after the native call has returned, so a
            // finalizer or collection cannot release the composer while the engine is still using
            // the pointer read from this field.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Set mode of currently proceeded image
        /// </summary>
        public void SetProcessingMode([MarshalAs(UnmanagedType.U1)] bool isExportComposer)
        {
            // The flag chooses between the two engine modes: true selects export and false selects
            // preview.
            mipl.ComposerProcessingMode mode;
            if (isExportComposer)
                mode = mipl.ComposerProcessingMode.MiplComposerExport;
            else
                mode = mipl.ComposerProcessingMode.MiplComposerPreview;
            Module1.SetProcessingMode(_miplApi, mode);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Write log message to the trace output.
        /// </summary>
        /// <param name="str">Represent context description.</param>
        /// <param name="string">Represent full log explanation.</param>
        public void PrintCLI(string str, string @string)
        {
            // The two parts are joined with no separator, so any spacing has to come from the
            // caller.
            Trace.TraceInformation((str + @string));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Move current layer to destination place.
        /// </summary>
        /// <param name="sourceIdx">Source index.</param>
        /// <param name="destinationIdx">Destination index.</param>
        public void MoveLayers(ulong sourceIdx, ulong destinationIdx)
        {
            Module1.MoveLayers(_miplApi, sourceIdx, destinationIdx);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancel rendering tasks.
        /// </summary>
        public void CancelRender()
        {
            Module1.CancelRender(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancels the background remove.
        /// </summary>
        public void CancelBackgroundRemove()
        {
            Module1.CancelBackgroundRemove(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Collect all debug data and log it into log file.
        /// </summary>
        public void DumpState()
        {
            Module1.DumpState(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Forces shut down.
        /// </summary>
        public void ForceShutDown()
        {
            Module1.ForceShutDown(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Prepares MIPL for closing.
        /// Call it before closing the application.
        /// </summary>
        public void ShutDown()
        {
            // This has to run before the application closes. It does not free the composer;
            // Dispose must still be called afterwards.
            Module1.ShutDown(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copy current mask into the clipboard pixel data
        /// </summary>
        public void CopyMask()
        {
            Module1.CopyMask(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Paste mask from the clipboard pixel data
        /// </summary>
        public void PasteMask()
        {
            Module1.PasteMask(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the luminosity pixel intensity bracket.
        /// </summary>
        public void AddLuminosity(LuminositySettings settings, [MarshalAs(UnmanagedType.U1)] bool applyToPreview)
        {
            // Settings are converted to the engine's struct at call time, so changes made to the
            // managed object afterwards have no effect on the engine.
            Module1.AddLuminosity(_miplApi, Module1.ConvertLuminositySettingsStruct(settings), applyToPreview);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Finish the SAM preview mode.
        /// </summary>
        public void FinishSAMPreviewMode()
        {
            Module1.FinishSAMPreviewMode(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancel active masking preview
        /// </summary>
        public void CancelMaskingPreview()
        {
            Module1.CancelMaskingPreview(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Remove luminance selection.
        /// </summary>
        public void ResetLuminosityMask()
        {
            Module1.ResetLuminosityMask(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the color selection range.
        /// </summary>
        /// <param name="range">Color range.</param>
        public void SetColorSelectionRange(float range, [MarshalAs(UnmanagedType.U1)] bool applyToPreview)
        {
            Module1.SetColorSelectionRange(_miplApi, range, applyToPreview);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Remove color selection.
        /// </summary>
        public void ResetColorSelection()
        {
            Module1.ResetColorSelection(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Finish the erase preview mode.
        /// </summary>
        public void FinishEraseMode()
        {
            Module1.FinishEraseMode(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancels the preview.
        /// </summary>
        public void CancelPreview()
        {
            Module1.CancelPreview(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Finish clone and stamp mode.
        /// </summary>
        public void FinishCloneAndStampMode()
        {
            Module1.FinishCloneAndStampMode(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds the object mask.
        /// </summary>
        public void AddObjectMask(AIMaskingObject @object)
        {
            // The masking object is converted per call. Add and TakeAway use the same conversion,
            // so a mask added here can be taken away by passing an equivalent object.
            Module1.AddObjectMask(_miplApi, Module1.ConvertMaskingObject(@object));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Take away the object mask.
        /// </summary>
        public void TakeAwayObjectMask(AIMaskingObject @object)
        {
            Module1.TakeAwayObjectMask(_miplApi, Module1.ConvertMaskingObject(@object));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the refinement mode.
        /// </summary>
        public void SetRefinementMode(RefinementMode mode)
        {
            Module1.SetRefinementMode(_miplApi, Module1.ConvertRefinementMode(mode));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Starts / finish compare blind operations
        /// </summary>
        public void BeginCompareBlindMode()
        {
            // Begin and Finish are meant to be called as a pair around a blind-compare operation.
            Module1.BeginCompareBlindMode(_miplApi);
            GC.KeepAlive(this);
        }
        public void FinishCompareBlindMode()
        {
            Module1.FinishCompareBlindMode(_miplApi);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The caller supplies the buffer, the engine fills it in, and the same pointer is returned
        /// so the call can be used inline. The buffer must stay valid for the duration of the call.
        /// </summary>
        public mipl.CropDescription* GetCropDescription(mipl.CropDescription* a)
        {
            Module1.GetCropDescription(_miplApi, a);
            GC.KeepAlive(this);
            return a;
        }

        /// <summary>
        /// Disables the high resolution.
        /// </summary>
        public void DisableHighResolution()
        {
            Module1.DisableHighResolution(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enables the high resolution.
        /// </summary>
        public void EnableHighResolution()
        {
            Module1.EnableHighResolution(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enter the setup mode.
        /// </summary>
        public void StartSetup()
        {
            // StartSetup and FinishSetup bracket setup mode and are meant to be called as a pair.
            Module1.StartSetup(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Exit the setup mode.
        /// </summary>
        public void FinishSetup()
        {
            Module1.FinishSetup(_miplApi);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets the MIPL interop composer.
        /// </summary>
        public mipl.Composer* GetMiplComposer()
        {
            // The returned pointer is only valid until this instance is disposed, and the caller
            // must not free it, because this object still owns it.
            return _miplApi;
        }

        private void ReleaseUnmanagedResources()
        {
            mipl.Composer* tmp1 = _miplApi;
            if (tmp1 != null)
            {
                // The engine is torn down before its memory is freed, and the field is cleared
                // afterwards, so a second Dispose finds null and does nothing instead of
                // destroying or freeing the same composer twice.
                Module1.DestroyComposer(tmp1);
                // The 16 passed here must match the size the composer was allocated with, since it
                // is handed to the native sized delete.
                Module1.delete(tmp1, 16UL);
                _miplApi = null;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Raises the image data changed event.
        /// </summary>
        protected virtual void OnImageDataChanged()
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            Action tmp = ImageDataChanged;
            if (tmp != null)
                tmp();

        }

        /// <summary>
        /// Only the disposing path releases the composer. There is no finalizer, so an instance
        /// that is never disposed keeps its native engine alive.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                ReleaseUnmanagedResources();
        }
    }
}
