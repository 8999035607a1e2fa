/*
 * Rotates and mirrors WPF bitmaps in quarter turns, and maps points, single coordinates and angles
 * through an image's flip and rotation. Bitmap work builds a TransformGroup with one
 * RotateTransform followed by scale flips and wraps the source in a frozen TransformedBitmap. The
 * point and coordinate methods switch on the orientation FlipRotateInfo reports and treat
 * coordinates as fractions of the image, so a mirror is 1 − value and a quarter turn swaps the
 * axes. The point and angle methods each have an Invert counterpart that undoes them for the same
 * info. The angle methods work in radians and normalize through NormalizeAngle.
 */
using Common.Core.Helpers.Files;
using Common.Infrastructure.Enums.FlipRotate;
using Common.Infrastructure.Models;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using PListNet.Nodes;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace Common.Core.Models
{
    public static class FlipRotateHelper
    {
        /// <summary>
        /// True when info exists and holds a turn or either flip; null info counts as no change.
        /// </summary>
        public static bool CheckForFlipRotate(FlipRotateInfo info)
        {
            return info != null && (info.Angle != RotationAngle.None || info.FlipHorizontal || info.FlipVertical);
        }

        /// <summary>
        /// Swaps width and height for the four orientations that include a quarter or three-quarter
        /// turn, so 4000×3000 under Rotate90 gives 3000×4000. All other orientations return the
        /// size unchanged.
        /// </summary>
        public static Size GetSizeBeforeFlipRotate(Size size, ImageOrientationEnum imageOrientation)
        {
            switch (imageOrientation)
            {
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    {
                        size = new Size(size.Height, size.Width);
                    }
                    break;
            }

            return size;
        }

        /// <summary>
        /// The image turned clockwise by the angle in degrees, a multiple of 90.
        /// </summary>
        public static BitmapSource ApplyRotate(BitmapSource source, int angle)
        {
            // Integer division drops any part below 90, and the double modulo keeps the count in
            // 0–3 for negative angles too. For example, −90 gives −1 % 4 = −1, then (−1 + 4) % 4 =
            // 3; 450 gives 5 % 4 = 1; 45 gives 0. The count is cast straight to RotationAngle.
            var quarterTurns = (angle / 90 % 4 + 4) % 4;
            return ApplyFlipRotateTransform(source, new FlipRotateInfo((RotationAngle)quarterTurns, false, false));
        }

        public static BitmapSource ApplyFlip(BitmapSource source, bool flipVertical, bool flipHorizontal)
        {
            return ApplyFlipRotateTransform(source, new FlipRotateInfo(RotationAngle.None, flipVertical, flipHorizontal));
        }

        /// <summary>
        /// Returns null for a null source. The rotation is added to the group before the flips, so
        /// the bitmap is turned first and then mirrored along the turned image's axes.
        /// </summary>
        public static BitmapSource ApplyFlipRotateTransform(BitmapSource source, FlipRotateInfo info)
        {
            if (source == null)
            {
                return null;
            }

            var transformGroup = new TransformGroup();
            AttachAngleTransform(transformGroup, info.Angle);
            AttachFlipTransform(transformGroup, info.FlipVertical, info.FlipHorizontal);

            var result = ApplyTransform(source, transformGroup);

            // ApplyTransform already freezes a new bitmap, so this step matters when no transform
            // was needed. In that case the caller's own source comes back and is frozen in place,
            // which makes it read-only and usable from other threads.
            if (result.CanFreeze)
            {
                result.Freeze();
            }
            return result;
        }

        /// <summary>
        /// Maps a point, given as fractions of the image's width and height, through the
        /// orientation. For example, Rotate90Flip turns (0.2, 0.7) into (0.7, 1 − 0.2) = (0.7,
        /// 0.8). An orientation not listed leaves the point as is.
        /// </summary>
        public static Point ApplyFlipRotateTransformPoint(Point sourcePoint, FlipRotateInfo info)
        {
            switch (info.GetImageOrientation())
            {
                case ImageOrientationEnum.kMiplImageOrientationNormal:
                    {
                        return sourcePoint;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipX:
                    {
                        return new Point(1 - sourcePoint.X, sourcePoint.Y);
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipXY:
                    {
                        return new Point(1 - sourcePoint.X, 1 - sourcePoint.Y);
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipY:
                    {
                        return new Point(sourcePoint.X, 1 - sourcePoint.Y);
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                    {
                        return new Point(sourcePoint.Y, sourcePoint.X);
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                    {
                        return new Point(sourcePoint.Y, 1 - sourcePoint.X);
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    {
                        return new Point(1 - sourcePoint.Y, 1 - sourcePoint.X);
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                    {
                        return new Point(1 - sourcePoint.Y, sourcePoint.X);
                    }
            }

            return sourcePoint;
        }

        /// <summary>
        /// Undoes ApplyFlipRotateTransformPoint for the same info. The flips, Rotate90 and
        /// Rotate270Flip are their own inverse, so those cases match the forward ones, while
        /// Rotate90Flip and Rotate270 swap formulas. For example, Rotate90Flip takes (0.7, 0.8)
        /// back to (1 − 0.8, 0.7) = (0.2, 0.7).
        /// </summary>
        public static Point InvertFlipRotateTransformPoint(Point sourcePoint, FlipRotateInfo info)
        {
            switch (info.GetImageOrientation())
            {
                case ImageOrientationEnum.kMiplImageOrientationNormal:
                    {
                        return sourcePoint;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipX:
                    {
                        return new Point(1 - sourcePoint.X, sourcePoint.Y);
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipXY:
                    {
                        return new Point(1 - sourcePoint.X, 1 - sourcePoint.Y);
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipY:
                    {
                        return new Point(sourcePoint.X, 1 - sourcePoint.Y);
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                    {
                        return new Point(sourcePoint.Y, sourcePoint.X);
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                    {
                        return new Point(1 - sourcePoint.Y, sourcePoint.X);
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    {
                        return new Point(1 - sourcePoint.Y, 1 - sourcePoint.X);
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                    {
                        return new Point(sourcePoint.Y, 1 - sourcePoint.X);
                    }
            }

            return sourcePoint;
        }

        /// <summary>
        /// Inverts a single x coordinate with the same mapping as InvertFlipRotateTransformPoint
        /// and hands the result to the callback for the axis it lands on. That is setX for
        /// orientations without a turn and setY for the turned ones. At most one callback runs per
        /// call, a null callback is skipped, and an unlisted orientation calls neither. For
        /// example, Rotate270 with x = 0.3 calls setY(0.7).
        /// </summary>
        public static void InvertFlipRotateTransformX(double x, FlipRotateInfo info, Action<double> setX, Action<double> setY)
        {
            switch (info.GetImageOrientation())
            {
                case ImageOrientationEnum.kMiplImageOrientationNormal:
                    {
                        setX?.Invoke(x);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipX:
                    {
                        setX?.Invoke(1 - x);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipXY:
                    {
                        setX?.Invoke(1 - x);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipY:
                    {
                        setX?.Invoke(x);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                    {
                        setY?.Invoke(x);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                    {
                        setY?.Invoke(x);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    {
                        setY?.Invoke(1 - x);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                    {
                        setY?.Invoke(1 - x);
                        break;
                    }
            }
        }

        /// <summary>
        /// The y counterpart of the method above: it calls setY for orientations without a turn and
        /// setX for turned ones. It passes 1 − y wherever the inverse mirrors that axis, so
        /// Rotate90Flip with y = 0.8 calls setX(0.2).
        /// </summary>
        public static void InvertFlipRotateTransformY(double y, FlipRotateInfo info, Action<double> setX, Action<double> setY)
        {
            switch (info.GetImageOrientation())
            {
                case ImageOrientationEnum.kMiplImageOrientationNormal:
                    {
                        setY?.Invoke(y);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipX:
                    {
                        setY?.Invoke(y);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipXY:
                    {
                        setY?.Invoke(1 - y);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipY:
                    {
                        setY?.Invoke(1 - y);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                    {
                        setX?.Invoke(y);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                    {
                        setX?.Invoke(1 - y);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    {
                        setX?.Invoke(1 - y);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                    {
                        setX?.Invoke(y);
                        break;
                    }
            }
        }

        /// <summary>
        /// Subtracts whole turns until the angle is at most π; it never raises an angle, so a value
        /// at or below −π stays as it is. For inputs in (0, 2π] plus the offsets the callers add
        /// (up to 3π/2), the loop runs at most twice and ends in (−π, π], so 5π/2 becomes π/2.
        /// </summary>
        static double NormalizeAngle(double angle)
        {
            while (angle > Math.PI)
            {
                angle -= 2 * Math.PI;
            }
            return angle;
        }

        /// <summary>
        /// Transforms angle in radial system
        /// </summary>
        public static double ApplyFlipRotateTransformAngle(double angle, FlipRotateInfo info)
        {
            // For angles from −2π up to 2π this shifts the value into (0, 2π]. Positive values
            // stay, and zero or negative ones get a full turn added, so −π/2 becomes 3π/2 and 0
            // becomes 2π. Normal and FlipX use the raw angle instead.
            var angleInDegree = angle > 0 ? angle : 2 * Math.PI - Math.Abs(angle);

            // An orientation not matched below returns 0, unlike the point methods, which return
            // their input unchanged.
            double resultAngle = 0;

            // Example: Rotate90 with π/4 gives π/4 + π/2 = 3π/4, which is already in range and is
            // negated to −3π/4. Rotate270 with π/4 gives 3π/4 without negation.
            switch (info.GetImageOrientation())
            {
                case ImageOrientationEnum.kMiplImageOrientationNormal:
                    {
                        resultAngle = angle;
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipX:
                    {
                        resultAngle = angle * -1;
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipXY:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + Math.PI);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipY:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + Math.PI) * -1;
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + Math.PI / 2) * -1;
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + 3 * Math.PI / 2);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + 3 * Math.PI / 2) * -1;
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + Math.PI / 2);
                        break;
                    }
            }

            return resultAngle;
        }

        /// <summary>
        /// Transforms angle in radial system
        /// </summary>
        public static double InvertFlipRotateTransformAngle(double angle, FlipRotateInfo info)
        {
            // Same as the forward method, except that Rotate90Flip and Rotate270 trade their π/2
            // and 3π/2 offsets, which makes each pair cancel up to a full turn.
            var angleInDegree = angle > 0 ? angle : 2 * Math.PI - Math.Abs(angle);

            double resultAngle = 0;

            // Example: undoing Rotate270 on 3π/4 gives 3π/4 + 3π/2 = 9π/4, normalized to π/4, the
            // angle the forward method started from. Rotate90 negates after adding π/2 in both
            // directions, so it undoes itself: −3π/4 becomes 5π/4, then 7π/4, then −π/4, and
            // finally π/4.
            switch (info.GetImageOrientation())
            {
                case ImageOrientationEnum.kMiplImageOrientationNormal:
                    {
                        resultAngle = angle;
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipX:
                    {
                        resultAngle = angle * -1;
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipXY:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + Math.PI);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipY:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + Math.PI) * -1;
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + Math.PI / 2) * -1;
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + Math.PI / 2);
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + 3 * Math.PI / 2) * -1;
                        break;
                    }
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                    {
                        resultAngle = NormalizeAngle(angleInDegree + 3 * Math.PI / 2);
                        break;
                    }
            }

            return resultAngle;
        }

        #region private

        /// <summary>
        /// Adds a mirror about each requested axis as a ScaleTransform with −1 on that axis. The
        /// two scales commute, so their order does not change the result.
        /// </summary>
        static void AttachFlipTransform(TransformGroup groupTransform, bool flipVertical, bool flipHorizontal)
        {
            if (flipHorizontal)
            {
                Transform transformFlipHorizontal = new ScaleTransform(-1, 1);
                groupTransform.Children.Add(transformFlipHorizontal);
            }
            if (flipVertical)
            {
                Transform transformFlipVertical = new ScaleTransform(1, -1);
                groupTransform.Children.Add(transformFlipVertical);
            }

        }

        /// <summary>
        /// Adds one RotateTransform for each of the three Thermal_ angles. Any other value adds
        /// nothing and leaves the image unturned.
        /// </summary>
        static void AttachAngleTransform(TransformGroup groupTransform, RotationAngle angle)
        {
            Transform transform = null;
            switch (angle)
            {
                case RotationAngle.Thermal_90:
                    {
                        transform = new RotateTransform(90);
                        break;
                    }
                case RotationAngle.Thermal_180:
                    {
                        transform = new RotateTransform(180);
                        break;
                    }

                case RotationAngle.Thermal_270:
                    {
                        transform = new RotateTransform(270);
                        break;
                    }
            }

            if (transform != null)
            {
                groupTransform.Children.Add(transform);
            }
        }

        static BitmapSource Transform(BitmapSource source, Transform transform)
        {
            var newBitmap = new TransformedBitmap(source, transform);

            return newBitmap;
        }

        /// <summary>
        /// An empty group returns the source itself without creating a TransformedBitmap; a
        /// non-empty group returns a new bitmap that is frozen here.
        /// </summary>
        static BitmapSource ApplyTransform(BitmapSource source, TransformGroup transform)
        {
            if (transform.Children.Count > 0)
            {
                var newBitmap = Transform(source, transform);
                newBitmap.Freeze();
                return newBitmap;
            }
            return source;
        }

        #endregion
    }
}
