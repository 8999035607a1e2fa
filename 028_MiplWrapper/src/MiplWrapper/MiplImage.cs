/*
 * Wraps a native image and answers load state, width and height by passing the pointer from
 * op_MemberSelection to static MiplImageHelpers calls. The raw load state is cast to
 * MiplImageLoadStateEnum. GC.KeepAlive after each call keeps this object, and so _image, reachable
 * until the native call returns.
 */
using Common.ImageProcessing.Primitives;
using System.Runtime.InteropServices;

using System;
using System.Buffers;
using System.Dynamic;
using System.Timers;
using Microsoft.VisualBasic;
using System.Windows.Controls;
using System.Windows;
using ImageProcessing;

namespace MiplWrapper
{
    public partial class MiplImage : IMiplImage, IDisposable
    {
        public virtual unsafe MiplImageLoadStateEnum GetLoadState()
        {
            var loadState = MiplImageHelpers.ImageGetLoadState(_image.op_MemberSelection());
            GC.KeepAlive(this);
            return (MiplImageLoadStateEnum)loadState;
        }
        public virtual unsafe int GetWidth()
        {
            var width = MiplImageHelpers.ImageGetWidth(_image.op_MemberSelection());
            GC.KeepAlive(this);
            return width;
        }
        public virtual unsafe int GetHeight()
        {
            var height = MiplImageHelpers.ImageGetHeight(_image.op_MemberSelection());
            GC.KeepAlive(this);
            return height;
        }
        /// <summary>
        /// With disposing true, the factory and helper are dropped first, and the finally still
        /// disposes _image after the return; with false nothing happens.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseNativeResources();
                    return;
                }
                finally { ((IDisposable)_image).Dispose(); }
            }
        }
        /// <summary>
        /// Wraps an image the engine has read; the reader hands on its factory and helper.
        /// </summary>
        internal MiplImage(NativeMiplImage image, IResultFactory factory, IConvertImageHelper helper)
        {
            // Only the reader creates instances, passing on its own factory and helper.
            _image = image;
            _factory = factory;
            _helper = helper;
        }

        private void ReleaseNativeResources()
        {
            _factory = null;
            _helper = null;
        }

        private readonly NativeMiplImage _image;
        private TemperatureTintData _imageTemperatureTint;
        private IResultFactory _factory;
        private IConvertImageHelper _helper;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
