// Stand-in for the engine's panorama stitching (part of the image engine, not rebuilt): it finds
// no overlaps and warps nothing. The photos, scaled to the lowest one's height, are set side by
// side in the order given; a crop cuts the result, and a render request is answered with the
// whole of it as the underlay. Projection, shift and rotation are kept and change nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using ImageProcessing;

namespace MiplWrapper
{
    /// <summary>
    /// A panorama of photos through the engine. It is stitched on a pool thread from creation on;
    /// PanoramaLoaded tells when it is ready (false when a photo could not be read).
    /// </summary>
    public sealed class MiplPanorama : BasePanorama
    {
        private readonly Task<MiplImageData> _stitching;
        private Offset _shift;
        private float _rotation;

        public MiplPanorama(IEnumerable<string> filePaths)
        {
            var paths = filePaths.ToList();
            _stitching = Task.Run(() => Stitch(paths));
            _stitching.ContinueWith(task =>
            {
                var loaded = task.Status == TaskStatus.RanToCompletion;
                RaisePanoramaLoadPhaseChanged(100f);
                RaiseLoaded(loaded, loaded ? new IntRect(0, 0, task.Result.Width, task.Result.Height) : IntRect.Empty);
            });
        }

        private static MiplImageData Stitch(List<string> paths)
        {
            if (paths.Count == 0)
            {
                throw new InvalidOperationException("No photos to stitch.");
            }

            using var reader = new MiplImageReader(new ResultFactory(), null);
            var images = paths.Select(path =>
            {
                var result = reader.OpenImage(path, -1).GetData();
                if (result.LoadResult != MiplReaderErrorCode.IR_OK)
                {
                    throw new InvalidOperationException("The photo could not be read: " + path);
                }

                using (result.Image)
                {
                    return result.Image.GetImageData();
                }
            }).ToList();

            var height = images.Min(image => image.Height);
            var scaled = images.Select(image => MiplImageProcessor.Scale(image, new Rectangle(0, 0, image.Width, image.Height),
                new Size(Math.Max(1, image.Width * height / image.Height), height))).ToList();
            var width = scaled.Sum(image => image.Width);
            var pixels = new byte[width * height * 4];
            var left = 0;
            foreach (var image in scaled)
            {
                for (var y = 0; y < height; y++)
                {
                    Buffer.BlockCopy(image.Pixels, y * image.Width * 4, pixels, (y * width + left) * 4, image.Width * 4);
                }

                left += image.Width;
            }

            return new MiplImageData(width, height, pixels);
        }

        /// <summary>
        /// The stitched panorama, cut to the crop when it has a size; null when it could not be made.
        /// </summary>
        private MiplImageData GetResult(ICropAdjustment cropAdjustment)
        {
            MiplImageData image;
            try
            {
                image = _stitching.Result;
            }
            catch (AggregateException)
            {
                return null;
            }

            var region = new Rectangle(0, 0, image.Width, image.Height);
            if (cropAdjustment != null && cropAdjustment.CropSize.Width > 0 && cropAdjustment.CropSize.Height > 0)
            {
                region.Intersect(new Rectangle(cropAdjustment.CropLocation.X, cropAdjustment.CropLocation.Y,
                    cropAdjustment.CropSize.Width, cropAdjustment.CropSize.Height));
            }

            return MiplImageProcessor.Scale(image, region, region.Size);
        }

        public override void GeneratePanorama(ICropAdjustment cropAdjustment, ImageContext imageContext, string profile)
        {
            var result = GetResult(cropAdjustment);
            RaiseExportRequested(result == null
                ? new ExportImageInfo(null, WrapRenderResultStatusEnum.RENDER_ERROR, string.Empty)
                : new ExportImageInfo(new CreatedImageInfo(result), WrapRenderResultStatusEnum.Success, string.Empty));
        }

        public override void GeneratePreviewPanorama(ICropAdjustment cropAdjustment, ImageContext imageContext, string profile, IntSize previewSize)
        {
            var result = Fit(GetResult(cropAdjustment), previewSize);
            RaisePreviewExportRequested(new RenderDataResult
            {
                Image = result == null ? null : new CreatedImageInfo(result),
                Status = result == null ? WrapRenderResultStatusEnum.RENDER_ERROR : WrapRenderResultStatusEnum.Success
            });
        }

        /// <summary>
        /// The whole panorama, fitted into the size, with the rectangle it covers as the automatic crop.
        /// </summary>
        public override void GetCropPreview(IntSize size)
        {
            var result = GetResult(null);
            if (result != null)
            {
                RaiseCropEntered(new CreatedImageInfo(Fit(result, size)), new IntRect(0, 0, result.Width, result.Height));
            }
        }

        /// <summary>
        /// The image scaled down to fit the size; as it is when it fits or the size is empty.
        /// </summary>
        private static MiplImageData Fit(MiplImageData image, IntSize size)
        {
            if (image == null || size.Width <= 0 || size.Height <= 0 || image.Width <= 0 || image.Height <= 0)
            {
                return image;
            }

            var scale = Math.Min(1.0, Math.Min((double)size.Width / image.Width, (double)size.Height / image.Height));
            return MiplImageProcessor.Scale(image, new Rectangle(0, 0, image.Width, image.Height),
                new Size(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))));
        }

        public override ICropAdjustment GetCropDescription() => new CropAdjustment { CropSize = GetCanvasSize() };

        public override IntSize GetCanvasSize() =>
            _stitching.Status == TaskStatus.RanToCompletion ? new IntSize(_stitching.Result.Width, _stitching.Result.Height) : IntSize.Empty;

        /// <summary>
        /// The render request: once the panorama is stitched, it is answered after the call has
        /// returned with the whole panorama, fitted into the context's size, as the underlay.
        /// </summary>
        public override void SetContext(ImageContext imageContext)
        {
            if (_stitching.Status == TaskStatus.RanToCompletion)
            {
                var image = _stitching.Result;
                Task.Run(() => RaiseUnderlayDataChanged(new CreatedImageInfo(Fit(image, imageContext.Size)),
                    new IntRect(0, 0, image.Width, image.Height)));
            }
        }

        public override void SetColorProfile(string profile) { }
        public override void ResetAlignmentAdjustments() { _shift = default; _rotation = 0; }
        public override void StartSetup() { }
        public override void FinishSetup() { }
        public override void StartFastRender() { }
        public override void FinishFastRender() { }
        public override void CancelAll() { }
        public override void ChangeProjectionType(WarpTypeEnum type) { }
        public override void SetShiftVector(Offset point) => _shift = point;
        public override Offset GetCurrentCenterPointPosition() => _shift;
        public override void SetRotation(float angle) => _rotation = angle;
        public override float GetRotation() => _rotation;
        protected override void DisposeNative() { }
    }
}
