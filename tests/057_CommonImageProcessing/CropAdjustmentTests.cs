/*
 * Checks when CropAdjustment counts as changed against a 400 by 300 original, and that Copy,
 * Equals and IsDefault agree.
 */
using Common.ImageProcessing.Primitives;
using Xunit;

namespace Tests.CommonImageProcessing
{
    public class CropAdjustmentTests
    {
        private static readonly IntSize Original = new IntSize(400, 300);

        [Fact]
        public void IsCropAdjustmentChanged_CountsCutsTurnsAndFlips_ButNotTheWholeImageOrTheRatio()
        {
            Assert.False(new CropAdjustment().IsCropAdjustmentChanged(Original));
            // A crop the size of the original with a 3:2 ratio still counts as unchanged, so the
            // ratio alone is no change.
            Assert.False(new CropAdjustment { CropSize = Original, CropRatio = new DoubleSize(3, 2) }.IsCropAdjustmentChanged(Original));
            Assert.True(new CropAdjustment { CropSize = new IntSize(200, 300) }.IsCropAdjustmentChanged(Original));
            // The same size as the original but shifted 10 to the right is a change.
            Assert.True(new CropAdjustment { CropSize = Original, CropLocation = new IntPoint(10, 0) }.IsCropAdjustmentChanged(Original));
            Assert.True(new CropAdjustment { CropAngle = 2.5 }.IsCropAdjustmentChanged(Original));
            Assert.True(new CropAdjustment { FlipV = true }.IsCropAdjustmentChanged(Original));
        }

        [Fact]
        public void Copy_IsEqualButIndependent_AndOnlyAnUntouchedCropIsDefault()
        {
            var crop = new CropAdjustment { CropSize = new IntSize(200, 100), CropCenter = new IntPoint(100, 50), CropAngle = 1, FlipH = true };
            ICropAdjustment copy = crop.Copy();

            Assert.True(crop.Equals(copy));
            // Changing the copy's angle leaves the original at 1, so Copy shares no state with it.
            copy.CropAngle = 2;
            Assert.False(crop.Equals(copy));
            Assert.Equal(1, crop.CropAngle);
            Assert.False(crop.IsDefault());
            Assert.True(new CropAdjustment().IsDefault());
            // Equals(null) returns false rather than throwing.
            Assert.False(crop.Equals(null));
        }
    }
}
