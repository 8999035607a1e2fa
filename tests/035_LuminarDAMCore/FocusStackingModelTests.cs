/*
 * Checks FocusStackingModel.GetPathesError on real catalogue images. It gives an empty string when
 * the selection can be stacked and a user message otherwise. The model is built with every
 * dependency null. With two images and a limit of 100 the result is empty. One image asks for at
 * least 2, a limit of 1 refuses two images, and a deleted file is named as missing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Luminar.DAM.Core.Extensions.Modules;
using Xunit;
using DefaultSmartFiltersEnum = Luminar.DAM.Core.Enums.DefaultSmartFiltersEnum;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// Focus stacking's checks of the catalogue images it is given, before the engine stacks them.
    /// </summary>
    public class FocusStackingModelTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("focus-stacking-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task OneImage_IsRefusedWithItsMessage()
        {
            // The fixture is disposed when the test ends, before Dispose deletes the root.
            using var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Shots", "near.png", "far.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            // Waits until both images are counted, so both lookups below find their image.
            await CatalogueFixture.WaitUntilAsync(() => catalogue.Shortcut(DefaultSmartFiltersEnum.AllPhotos).GetImagesCount() == 2);
            var images = new[] { "near.png", "far.png" }.Select(name => catalogue.Image(Path.Combine(folder, name))).ToList();
            var model = new FocusStackingModel(null, null, null, null, null, null, null, null, null, null, null, null);

            Assert.Equal("Select at least 2 images to stack.", model.GetPathesError(images.Take(1).ToList(), 100));
            Assert.Equal(string.Empty, model.GetPathesError(images, 100));
            Assert.Equal("No more than 1 images can be used at a time.", model.GetPathesError(images, 1));
            File.Delete(Path.Combine(folder, "far.png"));
            Assert.Equal("The file far.png is missing or was moved.", model.GetPathesError(images, 100));
        }
    }
}
