/*
 * Converts in both directions between the engine's eight orientation values and an angle with two
 * flip flags. The constructor from an orientation sets only the fields that value needs.
 * GetImageOrientation folds a double flip into a half turn and a vertical flip into a horizontal
 * one, so every combination lands on one of the eight values. FlipRotateDiff is only stored;
 * neither conversion reads or sets it.
 */
using Common.Infrastructure.Enums.FlipRotate;
using MiplWrapper;

namespace Common.Infrastructure.Models.FlipRotate
{
    /// <summary>
    /// How an image is turned and mirrored: a quarter-turn angle, applied first, then the flips.
    /// FlipRotateDiff holds the orientation of the last change made to it.
    /// </summary>
    public class FlipRotateInfo
    {
        public RotationAngle Angle { get; set; }

        public bool FlipVertical { get; set; }

        public bool FlipHorizontal { get; set; }

        public ImageOrientationEnum FlipRotateDiff { get; set; } = ImageOrientationEnum.kMiplImageOrientationNormal;

        public FlipRotateInfo()
        {
        }

        public FlipRotateInfo(RotationAngle angle, bool flipVertical, bool flipHorizontal)
        {
            Angle = angle;
            FlipVertical = flipVertical;
            FlipHorizontal = flipHorizontal;
        }

        public FlipRotateInfo(ImageOrientationEnum imageOrientation)
        {
            // Normal, and any value not listed, leaves every field at its default.
            switch (imageOrientation)
            {
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipX:
                    FlipHorizontal = true;
                    break;
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipY:
                    FlipVertical = true;
                    break;
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipXY:
                    // Both flips together equal a half turn, so FlipXY becomes Rotate180 with no
                    // flags set.
                    Angle = RotationAngle.Rotate180;
                    break;
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                    Angle = RotationAngle.Rotate90;
                    break;
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                    Angle = RotationAngle.Rotate90;
                    FlipHorizontal = true;
                    break;
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                    Angle = RotationAngle.Rotate270;
                    break;
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    Angle = RotationAngle.Rotate270;
                    FlipHorizontal = true;
                    break;
            }
        }

        /// <summary>
        /// The engine's orientation for this angle and these flips. A vertical flip after a
        /// quarter turn is the horizontal flip of the opposite turn.
        /// </summary>
        public ImageOrientationEnum GetImageOrientation()
        {
            // The arithmetic below needs RotationAngle values that count quarter turns, from 0 to
            // 3.
            var quarterTurns = (int)Angle;
            if (FlipHorizontal && FlipVertical)
            {
                // Both flips add a half turn and cancel as flips: Rotate90 with both flips gives 3
                // turns, which is Rotate270.
                quarterTurns += 2;
            }
            else if (FlipVertical)
            {
                if (quarterTurns % 2 == 0)
                {
                    // Even turns with only a vertical flip: no turn gives FlipY, and a half turn
                    // with a vertical flip equals FlipX.
                    return quarterTurns % 4 == 0
                        ? ImageOrientationEnum.kMiplImageOrientationNormalFlipY
                        : ImageOrientationEnum.kMiplImageOrientationNormalFlipX;
                }

                // Odd turns: Rotate90 with a vertical flip becomes 3 turns with the horizontal
                // flag, which is Rotate270Flip.
                quarterTurns += 2;
            }

            // True when exactly one flag is set; a vertical flip that reaches this line has
            // already been turned into a horizontal one.
            var flip = FlipHorizontal != FlipVertical;
            switch (quarterTurns % 4)
            {
                case 1:
                    return flip ? ImageOrientationEnum.kMiplImageOrientationRotate90Flip : ImageOrientationEnum.kMiplImageOrientationRotate90;
                case 2:
                    // With flip set, case 2 comes only from a horizontal flip at a half turn,
                    // which equals FlipY.
                    return flip ? ImageOrientationEnum.kMiplImageOrientationNormalFlipY : ImageOrientationEnum.kMiplImageOrientationNormalFlipXY;
                case 3:
                    return flip ? ImageOrientationEnum.kMiplImageOrientationRotate270Flip : ImageOrientationEnum.kMiplImageOrientationRotate270;
                default:
                    return flip ? ImageOrientationEnum.kMiplImageOrientationNormalFlipX : ImageOrientationEnum.kMiplImageOrientationNormal;
            }
        }
    }
}
