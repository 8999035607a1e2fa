// Stand-in for the engine's making of a rendered image (part of the image engine, not rebuilt):
// the stand-in engine's renders (a stitched panorama, an upscaled image) are given as image info
// over their 8-bit BGRA pixels, copied into engine memory.
using System;
using System.Runtime.InteropServices;
using Common.ImageProcessing.Primitives;
using MiplWrapper;

namespace ImageProcessing
{
    public partial class CreatedImageInfo
    {
        /// <summary>
        /// The pixels as a rendered image; releasing the info frees its copy.
        /// </summary>
        public unsafe CreatedImageInfo(MiplImageData data)
        {
            _size = new IntSize(data.Width, data.Height);
            _renderSize = _size;
            _renderRect = new IntRect(0, 0, _size);
            _rawStride = data.Width * 4;
            _sizeInBytes = data.Pixels.Length;
            _pointerToImage = (nint)Module1.@new((ulong)Math.Max(data.Pixels.Length, 1));
            Marshal.Copy(data.Pixels, 0, _pointerToImage, data.Pixels.Length);
            _imageData = new NativeImageData(_pointerToImage);
            _alpha = new NativeAlphaData(IntPtr.Zero);
        }
    }
}
