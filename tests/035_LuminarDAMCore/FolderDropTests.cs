/*
 * Checks binding catalogue images to another folder node with BindImagesToNodeAsync. Each file
 * moves on disk into that folder, a virtual copy goes with its image, and the result survives a
 * reopen. When the target folder already has a file of the same name, that image and its file stay
 * where they were. The error then shown through the mocked dialogs names only that file. The
 * OpenAsync helper makes and imports the two folders both tests start from.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.Models.Nodes;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// Gallery images dropped on a folder of the library's tree (what its node's drop command hands
    /// the folder).
    /// </summary>
    public class FolderDropTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("drop-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        private static string[] Paths(CatalogNodeModel node) => node.Images.Select(x => x.GetImagePath()).OrderBy(x => x).ToArray();

        /// <summary>
        /// First always holds a.png and b.png. inSecond names files created in Second before the
        /// import, none by default.
        /// </summary>
        private async Task<(CatalogueFixture, string, string)> OpenAsync(params string[] inSecond)
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var first = catalogue.MakeFolder("First", "a.png", "b.png");
            var second = catalogue.MakeFolder("Second", inSecond);
            await catalogue.Importer.AddSilentNewFolderAsync(first, catalogue.Nodes.RootFolder);
            await catalogue.Importer.AddSilentNewFolderAsync(second, catalogue.Nodes.RootFolder);
            return (catalogue, first, second);
        }

        [Fact]
        public async Task ImagesDroppedOnAnotherFolder_MoveThereWithTheirFilesAndVirtualCopies_AndStayAfterReopening()
        {
            var (catalogue, first, second) = await OpenAsync();
            var a = catalogue.Image(Path.Combine(first, "a.png"));
            // A virtual copy of a is made first, so the drop has two images on the same file to
            // carry.
            await catalogue.Images.CreateVirtualCopiesAsync(a.ToSingleItemList());

            await catalogue.Folder(second).BindImagesToNodeAsync(a.ToSingleItemList());

            Assert.True(File.Exists(Path.Combine(second, "a.png")));
            Assert.False(File.Exists(Path.Combine(first, "a.png")));
            // Second lists a.png twice, once for the image and once for its copy, while First
            // keeps only b.png.
            Assert.Equal(new[] { Path.Combine(second, "a.png"), Path.Combine(second, "a.png") }, Paths(catalogue.Folder(second)));
            Assert.Equal(new[] { Path.Combine(first, "b.png") }, Paths(catalogue.Folder(first)));
            await catalogue.CloseAsync();

            var reopened = await CatalogueFixture.OpenAsync(_root);
            Assert.Equal(new[] { Path.Combine(second, "a.png"), Path.Combine(second, "a.png") }, Paths(reopened.Folder(second)));
            Assert.Equal(new[] { Path.Combine(first, "b.png") }, Paths(reopened.Folder(first)));
            // After the reopen, no cached image is lost, so the moved file and its copy point at
            // the new place.
            Assert.All(reopened.Storage.ImageCache.GetAll(), x => Assert.False(x.IsLost));
            reopened.Dispose();
        }

        [Fact]
        public async Task AFileTheFolderHasByName_StaysWithItsImage_AndIsNamedInAnError()
        {
            // Second already has its own b.png, so moving b.png from First would collide.
            var (catalogue, first, second) = await OpenAsync("b.png");
            var images = new[] { "a.png", "b.png" }.Select(x => catalogue.Image(Path.Combine(first, x))).ToList();

            await catalogue.Folder(second).BindImagesToNodeAsync(images);

            // Only a.png moves. b.png stays in First with its file, and Second lists the moved
            // a.png and its own b.png.
            Assert.Equal(new[] { Path.Combine(first, "b.png") }, Paths(catalogue.Folder(first)));
            Assert.Equal(new[] { Path.Combine(second, "a.png"), Path.Combine(second, "b.png") }, Paths(catalogue.Folder(second)));
            Assert.True(File.Exists(Path.Combine(first, "b.png")));
            // The error text shown at least once must mention b.png and must not mention a.png.
            catalogue.Dialogs.Verify(x => x.MessageBox.ShowError(It.IsAny<string>(), It.Is<string>(text => text.Contains("b.png") && !text.Contains("a.png"))));
            await catalogue.CloseAsync();
        }
    }
}
