using mipl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MiplWrapper
{
    /// <summary>
    /// MIPL 변환 헬퍼 클래스
    /// </summary>
    public unsafe class ConvertImageHelper : IConvertImageHelper, IDisposable
    {
        #region [fields]

        /// <summary>
        /// 결과 객체 팩토리
        /// </summary>
        IResultFactory _factory;

        /// <summary>
        ///  Default DPI (Dots Per Inch) value
        /// </summary>
        private readonly double _defaultDPI = 96.0;

        #endregion

        #region [constructor/destructor]

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="factory"></param>
        public ConvertImageHelper(IResultFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// 팩토리 참조 해제
        /// </summary>
        private void ReleaseFactory()
        {
            _factory = null;
        }

        #endregion

        #region [Convert Image]
        /// <summary>
        /// MIPL Image를 BitmapSource로 변환 (Bgra32 포멧의 일반 이미지)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="dpiX"></param>
        /// <param name="dpiY"></param>
        /// <returns></returns>
        public virtual IResult<BitmapSource> ConvertImage(Bgra32Pixels* data, int width, int height, int dpiX, int dpiY)
        {
            // On a null pointer or a zero or negative size, no bitmap is built and the factory's
            // result is returned without a value set.
            IResult<BitmapSource> result = _factory.CreateResult<BitmapSource>();

            if (data != null && width > 0 && height > 0)
            {
                // Rows are packed with no padding, 4 bytes per pixel. For example, 100 x 50 pixels
                // gives a stride of 400 and a buffer size of 20000, so data must cover at least
                // that many bytes.
                var src = BitmapSource.Create(width, height,
                                              dpiX, dpiY,
                                              PixelFormats.Bgra32, null,
                                              new System.IntPtr(data),
                                              width * height * 4,
                                              width * 4);

                // A frozen bitmap cannot be changed and can be used from threads other than the
                // one that created it, such as the UI thread.
                if (src.CanFreeze)
                {
                    src.Freeze();
                }
                var ret = result.SetResult(src);
                // Keeps this helper reachable until the result has been built.
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// MIPL Image를 BitmapSource로 변환 (Rgb24 포멧의 일반 이미지)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="dpiX"></param>
        /// <param name="dpiY"></param>
        /// <returns></returns>
        public virtual IResult<BitmapSource> ConvertImage(Rgb24Pixels* data, int width, int height, int dpiX, int dpiY)
        {
            // Returns an empty result on null data or a size that is not positive, the same as the
            // Bgra32 overload.
            IResult<BitmapSource> result = _factory.CreateResult<BitmapSource>();

            if (data != null && width > 0 && height > 0)
            {
                // Rgb24 uses 3 bytes per pixel with no row padding. For example, a width of 10
                // gives a stride of 30, and 10 x 4 pixels need 120 bytes.
                var src = BitmapSource.Create(width, height,
                                              dpiX, dpiY,
                                              PixelFormats.Rgb24, null,
                                              new System.IntPtr(data),
                                              width * height * 3,
                                              width * 3);

                if (src.CanFreeze)
                {
                    src.Freeze();
                }
                var ret = result.SetResult(src);
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// MIPL Image를 BitmapSource 변환 (Float Image <-> Float BitmapSource)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="dpiX"></param>
        /// <param name="dpiY"></param>
        /// <returns></returns>
        public virtual IResult<BitmapSource> ConvertImageFloat(ScalarBlock* data, int width, int height, int dpiX, int dpiY)
        {
            IResult<BitmapSource> result = _factory.CreateResult<BitmapSource>();

            if (data != null && width > 0 && height > 0)
            {
                // Rgba128Float stores four 32-bit floats per pixel, so each pixel takes 16 bytes
                // and the source must use the same channel layout.
                var bitmap = new WriteableBitmap(width, height, dpiX, dpiY, PixelFormats.Rgba128Float, null);
                var rect = new Int32Rect(0, 0, width, height);
                var plnPixel = new System.IntPtr(data);
                // Copies the native block into the bitmap's own buffer. For example, a width of 8
                // gives a stride of 128, and 8 x 2 pixels need 256 bytes.
                bitmap.WritePixels(rect, plnPixel, width * height * 16, width * 16);

                if (bitmap.CanFreeze)
                {
                    bitmap.Freeze();
                }
                var ret = result.SetResult(bitmap);
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return result;
        }
        #endregion

        /// <summary>
        /// Creates a <see cref="BitmapFrame"/> from a <see cref="BitmapSource"/>.
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="bitmap">The result holding the <see cref="BitmapSource"/>.</param>
        /// <param name="colorContext">The <see cref="ColorContext"/> to attach to the frame.</param>
        /// <returns>A new <see cref="BitmapFrame"/> created from the given <paramref name="bitmap"/> and <paramref name="colorContext"/>.</returns>
        private static IResult<BitmapFrame> ConvertBitmapSourceToFrame(IResultFactory factory, IResult<BitmapSource> bitmap, ColorContext colorContext)
        {
            IResult<BitmapFrame> bitmapFrame = factory.CreateResult<BitmapFrame>();

            // With no bitmap, or a result holding no data, an empty frame result is returned.
            if (bitmap != null && bitmap.GetData() != null)
            {
                // A null colour context gives an empty collection, so the frame is built without a
                // colour profile.
                List<ColorContext> colorContexts = new List<ColorContext>();
                if (colorContext != null)
                {
                    colorContexts.Add(colorContext);
                }

                ReadOnlyCollection<ColorContext> colorContextReadOnlyCollection = new ReadOnlyCollection<ColorContext>(colorContexts);
                // The frame is created with no thumbnail and no metadata.
                var frame = BitmapFrame.Create(bitmap.GetData(), null, null, colorContextReadOnlyCollection);

                if (frame.CanFreeze)
                {
                    frame.Freeze();
                }
                return bitmapFrame.SetResult(frame);
            }

            return bitmapFrame;
        }

        private delegate float GetPixelValue(float* maskData, MaskDimensions maskSize, int h, int w);
        #region [IDisposable]
        /// <summary>
        /// IDisposable Pattern 적용을 위한 Dispose 오버로딩
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the factory reference is dropped. After Dispose, _factory is null, so the
            // conversion methods cannot be called again.
            if (disposing)
            {
                ReleaseFactory();
            }
        }


        /// <summary>
        /// IDisposable Pattern 적용
        /// </summary>
        public void Dispose()
        {
            Dispose(true); // C# gc.collect()를 호출하지 않고 IDispose.Dispose()만 호출하는 방식으로 처리
            GC.SuppressFinalize(this);

            GC.KeepAlive(this); // 이 지점까지 객체 유효성 보장
        }

        #endregion

    }
}
