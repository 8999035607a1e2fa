using Common.ImageProcessing.Primitives;
using Cropping;
using Cropping.Enums;
using Xunit;

namespace Tests.Cropping
{
    /// <summary>
    /// The crop control lays its frame on the image through CropHelper: a frame held to a ratio
    /// and turned by the angle slider shrinks, ratio kept, to the largest that stays on the
    /// image, and a frame dragged past an edge is brought back onto it.
    /// </summary>
    public class CropHelperTests
    {
        [Fact]
        public void ATurnedFrameShrinksOntoTheImage_KeepingItsRatio_AndAFrameOffTheEdgeComesBack()
        {
            var helper = new CropHelper();
            var image = new DoubleSize(4000, 3000);
            var ratio = helper.GetCropRatioSize(CropRatioEnum.Ratio_16_9, 0, 0);
            var crop = new DoubleSize(4000, 4000 * ratio.Height / ratio.Width);

            var (size, centerX, centerY) = helper.FitCrop(image, crop, 2000, 1500, 10);

            Assert.True(size.Width < crop.Width);
            Assert.Equal(16.0 / 9, size.Width / size.Height, 6);
            Assert.Equal(2000, centerX, 6);
            Assert.Equal(1500, centerY, 6);
            Assert.True(helper.IsCropInside(image, size, centerX, centerY, 10));
            Assert.False(helper.IsCropInside(image, crop, 2000, 1500, 10));

            var (kept, movedX, movedY) = helper.FitCrop(image, new DoubleSize(1000, 1000), 3900, 100, 0);

            Assert.Equal(new DoubleSize(1000, 1000), kept);
            Assert.Equal((3500.0, 500.0), (movedX, movedY));
        }
    }
}
