/*
 * Holds a rendered image as a native pointer to rows of 8-bit BGRA pixels, with its size, row
 * stride, byte count and format. GetPixels reads colours straight from that memory, clipped to the
 * image. Bitmap copies the same memory into a frozen WPF bitmap on first use and keeps it, and
 * GetBitmapWithColorProfile builds on that. Disposing zeroes the pointer and drops the cached
 * bitmap before disposing the alpha and image wrappers, so Bitmap returns null afterwards.
 */
using Common.ImageProcessing.Primitives;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImageProcessing
{
    public partial class CreatedImageInfo : Common.ImageProcessing.Primitives.ICommonImageInfo, IDisposable
    {
        /// <summary>
        /// Requested and visual sizes both read _size, so each requested getter always matches its
        /// visual one; GC.KeepAlive keeps this object reachable until the read ends.
        /// </summary>
        public virtual uint RequestedImageWidth()
        {
            var val = this._size.Width;
            GC.KeepAlive(this);
            return (uint)val;
        }
        public virtual uint RequestedImageHeight()
        {
            var val = this._size.Height;
            GC.KeepAlive(this);
            return (uint)val;
        }
        public virtual uint VisualWidth()
        {
            var val = this._size.Width;
            GC.KeepAlive(this);
            return (uint)val;
        }
        public virtual uint VisualHeight()
        {
            var val = this._size.Height;
            GC.KeepAlive(this);
            return (uint)val;
        }
        public virtual IntSize GetRenderSize()
        {
            return _renderSize;
        }
        public virtual IntRect GetRenderRect()
        {
            return _renderRect;
        }
        public virtual uint GetBytesCount()
        {
            return (uint)_sizeInBytes;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsMelissaRGB()
        {
            return _isMelissaRGB;
        }
        public virtual int GetDataFormat()
        {
            return _dataFormat;
        }

        public virtual nint GetImageData()
        {
            return _pointerToImage;
        }

        /// <summary>
        /// Reads the 8-bit BGRA pixels of the rendered image that lie inside rect; the part of rect
        /// outside the image is skipped.
        /// </summary>
        public virtual unsafe IEnumerable<ColorPickerData> GetPixels(IntRect rect)
        {
            var pixels = new List<ColorPickerData>();
            // Clips rect to the image: for a 10x4 image and rect X=-2, Y=3, W=5, H=2, right is 3
            // and bottom is 4, so the loops start at (0,3) and read the three pixels (0,3), (1,3)
            // and (2,3).
            int right = Math.Min(rect.X + rect.Width, _size.Width);
            int bottom = Math.Min(rect.Y + rect.Height, _size.Height);
            for (int y = Math.Max(rect.Y, 0); y < bottom; y++)
            {
                // Rows are _rawStride bytes apart rather than Width*4, and the long product keeps
                // y*stride from overflowing int.
                byte* row = (byte*)_pointerToImage + (long)y * _rawStride;
                for (int x = Math.Max(rect.X, 0); x < right; x++)
                {
                    byte* pixel = row + x * 4;
                    // Bytes are in B, G, R, A order; red, green and blue are scaled to 0..1 and
                    // alpha is not read.
                    pixels.Add(new ColorPickerData(new IntPoint(x, y), new PixelRGBFloat(pixel[2] / 255f, pixel[1] / 255f, pixel[0] / 255f)));
                }
            }
            GC.KeepAlive(this);
            return pixels;
        }

        private void ReleaseNativeResources()
        {
            // A zero pointer stops Bitmap from building a new copy, so it returns null.
            _pointerToImage = 0;
            _bitmap = null;
        }

        public virtual IntSize Size => _size;

        /// <summary>
        /// The rendered image as a bitmap, made from its 8-bit BGRA pixels on first use and kept;
        /// null once the image is released.
        /// </summary>
        public virtual BitmapSource Bitmap
        {
            get
            {
                // Builds at most once, and only while the pointer is set and both sides are
                // positive.
                if (_bitmap == null && _pointerToImage != 0 && _size.Width > 0 && _size.Height > 0)
                {
                    // Buffer size is stride times height, e.g. a 400-byte stride and a height of
                    // 50 give 20000 bytes.
                    _bitmap = BitmapSource.Create(_size.Width, _size.Height, 96, 96, PixelFormats.Bgra32, null, _pointerToImage, _rawStride * _size.Height, _rawStride);
                    _bitmap.Freeze();
                    GC.KeepAlive(this);
                }

                return _bitmap;
            }
        }
        /// <summary>
        /// The bitmap turned from sRGB into the colour profile of the file given; the bitmap as it is
        /// when no such file is there.
        /// </summary>
        public BitmapSource GetBitmapWithColorProfile(string colorProfilePath)
        {
            BitmapSource bitmap = Bitmap;
            if (bitmap == null || !System.IO.File.Exists(colorProfilePath))
            {
                return bitmap;
            }
            // Uri needs an absolute path, so a relative one is resolved against the current
            // directory.
            var profile = new ColorContext(new Uri(System.IO.Path.GetFullPath(colorProfilePath)));
            return new ColorConvertedBitmap(bitmap, new ColorContext(bitmap.Format), profile, bitmap.Format);
        }

        public virtual int SizeInBytes => _sizeInBytes;
        public virtual int RawStride => _rawStride;

        private void DisposeWithoutFinalization()
        {
            if (this != null)
            {
                ((IDisposable)this).Dispose();
            }
            GC.KeepAlive(this);
        }
        // Protected function from cpp/cli code
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            try
            {
                if (disposing)
                {
                    try
                    {
                        // The return still runs the finally, which disposes _alpha and then
                        // _imageData, even if disposing _alpha throws.
                        ReleaseNativeResources();
                        return;
                    }
                    finally
                    {
                        try { ((IDisposable)_alpha).Dispose(); }
                        finally { try { ((IDisposable)_imageData).Dispose(); } finally { } }
                    }
                }
                // With disposing false, control goes through DisposeWithoutFinalization, which
                // calls the public Dispose.
                DisposeWithoutFinalization();
            }
            finally { }
        }

        private readonly NativeImageData _imageData;
        private readonly NativeAlphaData _alpha;
        private IntSize _size;
        private int    _sizeInBytes;
        private int    _rawStride;
        private bool   _isMelissaRGB;
        private int    _dataFormat;
        private nint   _pointerToImage;
        private IntSize _renderSize;
        private IntRect _renderRect;
        private BitmapSource _bitmap;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
