/*
 * Checks two shortcut jobs against a real catalogue built under a temporary folder: dropping
 * images on the Trash shortcut marks them trashed, while a drop on Picked leaves them alone, and
 * emptying Lost Edits removes only the images that are both edited and lost. Each test imports a
 * three-image folder through the fixture and acts. It waits for the shortcut's image list to
 * settle, then closes and reopens the catalogue from the same root, so the assertions read what
 * was written rather than the in-memory models.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Luminar.DAM.Core.Enums;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// The shortcuts' own jobs over a catalogue made in the test: images dropped on them (the library
    /// panel's drop hands the dragged images to the node's model) and the Lost Edits list emptied.
    /// </summary>
    public class ShortcutsTests : System.IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own root holding the
        /// catalogue files and the imported folder.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("shortcuts-").FullName;

        /// <summary>
        /// Deletes the root recursively; each test closes or disposes its catalogues before it
        /// returns.
        /// </summary>
        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task ImagesDroppedOnTheTrash_AreMovedToTheTrash_AndADropOnAnotherShortcutDoesNothing()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Trip", "a.png", "b.png", "c.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var images = new[] { "a.png", "b.png", "c.png" }.Select(x => catalogue.Image(Path.Combine(folder, x))).ToArray();
            var trash = catalogue.Shortcut(DefaultSmartFiltersEnum.Trash);

            Assert.True(trash.GetIsDropAllowed());
            // Only a and b are dropped on Trash; c is dropped on Picked, and the flags checked
            // below expect c to stay untrashed.
            await trash.BindImagesToNodeAsync(images.Take(2).ToList());
            await catalogue.Shortcut(DefaultSmartFiltersEnum.Picked).BindImagesToNodeAsync(images.Skip(2).ToList());

            // The shortcut's list updates asynchronously, so the test polls until both trashed
            // images appear before reading the flags.
            await CatalogueFixture.WaitUntilAsync(() => trash.Images.Count == 2);
            Assert.Equal(new[] { true, true, false }, images.Select(x => x.IsTrashed));
            await catalogue.CloseAsync();
            // Reading Trash from a reopened catalogue shows the trashed state was stored, not just
            // set on the models.
            var reopened = await CatalogueFixture.OpenAsync(_root);
            Assert.Equal(new[] { "a.png", "b.png" }, reopened.Shortcut(DefaultSmartFiltersEnum.Trash).Images.Select(x => x.GetFileName()).OrderBy(x => x));
            reopened.Dispose();
        }

        [Fact]
        public async Task EmptyLostEdits_TakesEveryEditedLostImageOutOfTheCatalogue()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Trip", "a.png", "b.png", "c.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var images = new[] { "a.png", "b.png", "c.png" }.Select(x => catalogue.Image(Path.Combine(folder, x))).ToArray();
            // Only a and b get a non-zero edit timestamp, and then all three are marked lost, so
            // Lost Edits should hold exactly a and b.
            images[0].SetLastEditTimestamp(1);
            images[1].SetLastEditTimestamp(1);
            catalogue.Images.SetImagesLostAttribute(images.ToList(), true);
            var lostEdits = catalogue.Shortcut(DefaultSmartFiltersEnum.LostEdits);
            await CatalogueFixture.WaitUntilAsync(() => lostEdits.Images.Count == 2);

            // The call returns at once while the shortcut's list empties later, hence the wait
            // below.
            catalogue.Container.LostEditsManger.RemoveAllImages();

            await CatalogueFixture.WaitUntilAsync(() => lostEdits.Images.Count == 0);
            await catalogue.CloseAsync();
            var reopened = await CatalogueFixture.OpenAsync(_root);
            // After reopening, c is the only image in the image cache: the edited lost images left
            // the catalogue and the unedited lost one stayed.
            Assert.Equal(new[] { "c.png" }, reopened.Storage.ImageCache.GetAll().Select(x => x.GetFileName()));
            reopened.Dispose();
        }
    }
}
