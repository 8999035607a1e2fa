/*
 * Opens a catalogue in a temporary folder with CatalogueFixture, adds a folder holding one image
 * and an album, and then builds the root folder and album tree view models over the catalogue
 * nodes. The test compares their child captions, and runs CreateCollectionCommand to append a
 * child named Album that wraps the last model child. The catalogue is closed before Dispose
 * deletes the folder.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Luminar.DAM.Library.ViewModels.Root;
using Tests.LuminarDAMCore;
using Xunit;

namespace Tests.LuminarLibrary
{
    public class LibraryTreeTests : System.IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("library-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task TheTree_ListsFoldersAndAlbums_AndAddsANewAlbumUnderTheRoot()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            await catalogue.Importer.AddSilentNewFolderAsync(catalogue.MakeFolder("Trips", "a.png"), catalogue.Nodes.RootFolder);
            catalogue.Nodes.RootCollection.CreateChildCollection("Holidays");

            // The folder root's children are built by CreateChildren, while the album root is read
            // without such a call.
            var folders = new RootRefFolderViewModel(null, null, catalogue.Nodes.RootFolder, "Folders");
            folders.CreateChildren();
            var albums = new RootCollectionNodeViewModel(catalogue.Nodes.RootCollection, "Albums", null, null, null, null, null, null);
            Assert.Equal(new[] { "Trips" }, folders.Children.Select(x => x.Caption));
            Assert.Equal(new[] { "Holidays" }, albums.Children.Select(x => x.Caption));

            albums.CreateCollectionCommand.Execute();
            Assert.Equal(new[] { "Holidays", "Album" }, albums.Children.Select(x => x.Caption));
            // The new view model wraps the same object as the model's last child, so the tree and
            // the catalogue agree.
            Assert.Same(catalogue.Nodes.RootCollection.Children.Last(), albums.Children.Last().Model);
            // The catalogue is closed before Dispose deletes _root.
            await catalogue.CloseAsync();
        }
    }
}
