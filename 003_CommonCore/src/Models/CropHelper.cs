/*
 * Converts crop data between property-list text or DictionaryNode trees and crop adjustment
 * objects, and rescales a crop when its canvas changes size. The string overloads parse the text
 * with PListHelper and pass the root to the node overloads. The root is passed as null when it is
 * not a dictionary. The node overloads scan every key and ignore keys they don't know. Readers
 * truncate each stored real to int, and a missing key leaves that part at zero while the method
 * still returns true. TryParse passes the raw values through CropDataConverter to turn the stored
 * angle and location into the adjustment's form, while Serialize writes the adjustment's size,
 * location and angle without conversion.
 */
using Common.Core.DataModels;
using Common.Core.Helpers.Files;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Document;
using PListNet.Nodes;
using System.Drawing;
using Primitives = Common.ImageProcessing.Primitives;

namespace Common.Core.Models
{
    /// <summary>
    /// Stateless; every method works only on its arguments.
    /// </summary>
    public static class CropHelper
    {
        /// <summary>
        /// Returns false only for null or empty text. Any other text is parsed, and a root that is
        /// not a dictionary becomes null, which the node overload then rejects.
        /// </summary>
        public static bool TryGetSize(string cropInfo, out Size size)
        {
            if (string.IsNullOrEmpty(cropInfo))
            {
                size = default(Size);
                return false;
            }
            DictionaryNode dictionaryNode = PListHelper.LoadNodeFromString(cropInfo) as DictionaryNode;

            return TryGetSize(dictionaryNode, out size);
        }

        /// <summary>
        /// Reads only the crop-rectangle width and height, truncating each real toward zero, so
        /// 640.9 gives 640. Any non-null dictionary returns true, so a dictionary without these
        /// keys yields 0×0 together with true.
        /// </summary>
        public static bool TryGetSize(DictionaryNode cropNode, out Size size)
        {
            size = default(Size);
            if (cropNode == null)
            {
                return false;
            }
            foreach (var item in cropNode)
            {
                switch (item.Key)
                {
                    case PlistTagConst.CROP_RECT_HEIGHT:
                        size.Height = (int)(item.Value as RealNode).Value;
                        break;
                    case PlistTagConst.CROP_RECT_WIDTH:
                        size.Width = (int)(item.Value as RealNode).Value;
                        break;
                    default:
                        break;
                }

            }

            return true;
        }


        /// <summary>
        /// Runs the same scan as TryGetSize, but over the image-size keys instead of the
        /// crop-rectangle ones. It uses the same truncation and also returns true when the keys are
        /// missing.
        /// </summary>
        public static bool TryGetImageSize(DictionaryNode cropNode, out Size size)
        {
            size = default(Size);
            if (cropNode == null)
            {
                return false;
            }
            foreach (var item in cropNode)
            {
                switch (item.Key)
                {

                    case PlistTagConst.IMAGE_SIZE_HEIGHT:
                        size.Height = (int)(item.Value as RealNode).Value;
                        break;
                    case PlistTagConst.IMAGE_SIZE_WIDTH:
                        size.Width = (int)(item.Value as RealNode).Value;
                        break;
                    default:
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes a crop as the property-list text TryParse reads: its rectangle and rotation.
        /// </summary>
        public static string Serialize(Common.ImageProcessing.Primitives.ICropAdjustment cropAdjustment)
        {
            // No image-size or aspect-ratio keys are written, so reading this text back leaves
            // TryParse's image size at 0×0.
            var node = new DictionaryNode
            {
                { PlistTagConst.CROP_RECT_WIDTH, new RealNode(cropAdjustment.CropSize.Width) },
                { PlistTagConst.CROP_RECT_HEIGHT, new RealNode(cropAdjustment.CropSize.Height) },
                { PlistTagConst.CROP_RECT_X, new RealNode(cropAdjustment.CropLocation.X) },
                { PlistTagConst.CROP_RECT_Y, new RealNode(cropAdjustment.CropLocation.Y) },
                { PlistTagConst.ROTATION, new RealNode(cropAdjustment.CropAngle) }
            };
            return PListHelper.ConvertNodeToString(node);
        }

        /// <summary>
        /// Null or empty text gives false with a null adjustment; for any other text the result
        /// comes from the node overload.
        /// </summary>
        public static bool TryParse(string cropInfo, out ICropAdjustment cropAdjustment)
        {
            if (string.IsNullOrEmpty(cropInfo))
            {
                cropAdjustment = null;
                return false;
            }
            DictionaryNode dictionaryNode = PListHelper.LoadNodeFromString(cropInfo) as DictionaryNode;

            return TryParse(dictionaryNode, out cropAdjustment);
        }

        /// <summary>
        /// Collects crop size, location, image size and angle from the dictionary, then builds the
        /// adjustment through the private GetCropAdjustment. Aspect-ratio keys are matched only to
        /// be skipped. Any non-null dictionary returns true, even one with none of these keys,
        /// which gives an all-zero crop that is still converted as usual.
        /// </summary>
        public static bool TryParse(DictionaryNode cropNode, out ICropAdjustment cropAdjustment)
        {
            if (cropNode == null)
            {
                cropAdjustment = null;
                return false;
            }
            Size cropSize = new Size();
            Point cropLocation = new Point();
            Size imageSize = new Size();
            // The angle alone keeps its double value; every other field is truncated to int.
            double angle = 0;

            foreach (var item in cropNode)
            {
                switch (item.Key)
                {
                    case PlistTagConst.CROP_RECT_HEIGHT:
                        cropSize.Height = (int)(item.Value as RealNode).Value;
                        break;
                    case PlistTagConst.CROP_RECT_WIDTH:
                        cropSize.Width = (int)(item.Value as RealNode).Value;
                        break;
                    case PlistTagConst.CROP_RECT_X:
                        cropLocation.X = (int)(item.Value as RealNode).Value;
                        break;
                    case PlistTagConst.CROP_RECT_Y:
                        cropLocation.Y = (int)(item.Value as RealNode).Value;
                        break;
                    case PlistTagConst.IMAGE_SIZE_HEIGHT:
                        imageSize.Height = (int)(item.Value as RealNode).Value;
                        break;
                    case PlistTagConst.IMAGE_SIZE_WIDTH:
                        imageSize.Width = (int)(item.Value as RealNode).Value;
                        break;
                    case PlistTagConst.ROTATION:
                        angle = (item.Value as RealNode).Value;
                        break;
                    case PlistTagConst.ASPECT_RATIO_HEIGHT: break;
                    case PlistTagConst.ASPECT_RATIO_WIDTH: break;
                    default:
                        break;
                }

            }
            cropAdjustment = GetCropAdjustment(cropSize, cropLocation, imageSize, angle);

            return true;
        }

        /// <summary>
        /// Scales the crop's size and location by the ratio of new to old canvas size on each axis.
        /// It rounds with Math.Round, whose default sends halves to the even integer. Example: old
        /// 4000×3000 and new 2000×1500 give 0.5 on both axes; a 1001-wide crop becomes 500.5,
        /// rounded to 500, and X 301 becomes 150.5, rounded to 150. The angle and the center are
        /// copied unscaled.
        /// </summary>
        public static ICropAdjustment ChangeCropCanvasSize(ICropAdjustment cropAdjustment, Size oldSize, Size newSize)
        {
            // A null crop, or a 0×0 size on either side, gives null instead of a crop.
            if (cropAdjustment == null || oldSize.IsEmpty || newSize.IsEmpty)
            {
                return null;
            }
            var scaleX = (double)newSize.Width / (double)oldSize.Width;
            var scaleY = (double)newSize.Height / (double)oldSize.Height;
            var resultCropSize = new Size((int)System.Math.Round(cropAdjustment.CropSize.Width * scaleX), (int)System.Math.Round(cropAdjustment.CropSize.Height * scaleY));
            var resultPoint = new Point((int)System.Math.Round(cropAdjustment.CropLocation.X * scaleX), (int)System.Math.Round(cropAdjustment.CropLocation.Y * scaleY));
            return new CropAdjustment
            {
                CropAngle = cropAdjustment.CropAngle,
                CropLocation = resultPoint,
                CropSize = resultCropSize,
                CropCenter = cropAdjustment.CropCenter
            };
        }

        /// <summary>
        /// A crop of the given size at the given location (not a document's: no angle or location is
        /// converted), its center in its middle, with its angle, ratio and flips.
        /// </summary>
        public static Primitives.CropAdjustment GetCropAdjustment(Primitives.IntSize cropSize, Primitives.IntPoint cropLocation, double cropAngle,
            Primitives.DoubleSize cropRatio, bool flipH, bool flipV)
        {
            return new Primitives.CropAdjustment
            {
                CropSize = cropSize,
                CropLocation = cropLocation,
                CropCenter = CropDataConverter.GetCenterCrop(cropSize, cropLocation),
                CropAngle = cropAngle,
                CropRatio = cropRatio,
                FlipH = flipH,
                FlipV = flipV
            };
        }

        /// <summary>
        /// Converts the stored values from document form. The angle goes through
        /// AngleConvertFromDocument. The location goes through CropLocationFromDocument, which gets
        /// the raw stored angle rather than the converted one, plus the image size and crop size.
        /// The center is computed from the crop size and the converted location.
        /// </summary>
        static CropAdjustment GetCropAdjustment(Size cropSize, Point cropLocation, Size imageSize, double cropAngle)
        {
            var angle = CropDataConverter.AngleConvertFromDocument(cropAngle);
            var location = CropDataConverter.CropLocationFromDocument(cropAngle, cropLocation, imageSize, cropSize);
            var center = CropDataConverter.GetCenterCrop(cropSize, location);

            return new CropAdjustment
            {
                CropAngle = angle,
                CropLocation = location,
                CropSize = cropSize,
                CropCenter = center
            };
        }


    }
}
