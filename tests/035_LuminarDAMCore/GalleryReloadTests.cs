/*
 * A full gallery update raises SelectGalleryImage again for the selected image only when the
 * update's boolean argument is true and the new image list still contains that image.
 */
using System.Collections.Generic;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class GalleryReloadTests
    {
        [Fact]
        public void FullReload_SelectsTheSelectedImageAgain_OnlyWhileItIsInTheNode()
        {
            var gallery = new GalleryManager();
            var selected = new Mock<IDAMImageModel>().Object;
            var other = new Mock<IDAMImageModel>().Object;
            var reselected = new List<IDAMImageModel>();
            gallery.SelectGalleryImage += reselected.Add;
            gallery.SelectImage(selected);

            // Only this update both passes true and includes selected; the next passes false and
            // the last lacks selected, so exactly one reselection is recorded.
            gallery.GalleryImagesUpdated(new GalleryImagesUpdatedArgs(null, new[] { other, selected }, ImagesUpdateModeEnum.UpdateAll), true);
            gallery.GalleryImagesUpdated(new GalleryImagesUpdatedArgs(null, new[] { other, selected }, ImagesUpdateModeEnum.UpdateAll), false);
            gallery.GalleryImagesUpdated(new GalleryImagesUpdatedArgs(null, new[] { other }, ImagesUpdateModeEnum.UpdateAll), true);

            Assert.Equal(new[] { selected }, reselected);
        }
    }
}
