using Luminar.UI.ViewModels;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The editor's zoom menu: the scale of the image view picks the menu's entry and caption, and
    /// choosing an entry zooms to its scale.
    /// </summary>
    public class ZoomMenuTests
    {
        [Fact]
        public void ViewScale_SelectsTheMatchingEntry_AndFitToScreenOnceItsScaleIsKnown()
        {
            var menu = new ZoomMenuValuesViewModel();
            double? zoomedTo = null;
            menu.Zoom += x => zoomedTo = x;

            menu.ZoomScaleChanged(0.5);
            Assert.Equal("50%", menu.ZoomMenuItemSelected.Name);
            Assert.Equal("50%", menu.ZoomValueStr);

            menu.ZoomScaleChanged(0.339);
            Assert.Null(menu.ZoomMenuItemSelected);
            Assert.Equal("33%", menu.ZoomValueStr);
            menu.ZoomCommandExecute();
            Assert.Null(zoomedTo);

            menu.SetFitToScreenValue(0.339);
            menu.ZoomScaleChanged(0.339);
            Assert.Equal("Fit to Screen", menu.ZoomMenuItemSelected.Name);
            menu.ZoomCommandExecute();
            Assert.Equal(0.339, zoomedTo);
        }
    }
}
