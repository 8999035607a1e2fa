/*
 * Exercises the catalogue's main jobs against real image files in a temporary directory: importing
 * folders, counting, black-listing, ratings with undo, albums, trash, virtual copies, backup
 * restore, stopping smart search, and finding moved files. Each test opens a catalogue through
 * CatalogueFixture on the shared root and acts on it. Most tests then close it and open it again
 * on the same root, so their last assertions read back what was saved rather than what was held in
 * memory. Where background work updates shortcuts or counts, the test polls with WaitUntilAsync
 * before asserting. xUnit makes a new instance for each test, so every test gets its own root,
 * deleted on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Infrastructure.Enums;
using Xunit;
using DefaultSmartFiltersEnum = Luminar.DAM.Core.Enums.DefaultSmartFiltersEnum;

namespace Tests.LuminarDAMCore
{
    public class CatalogueJobsTests : IDisposable
    {
        /// <summary>
        /// Every OpenAsync call in a test gets this same path, which is how a reopened catalogue
        /// sees what the first one wrote.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("catalogue-").FullName;

        /// <summary>
        /// Deletes recursively, taking the test's images, catalogue and backup files with it.
        /// </summary>
        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Sorted by path so assertions can compare against a fixed order whatever order the node
        /// keeps. Duplicates are kept, so an image and its virtual copy give the same path twice.
        /// </summary>
        private static string[] Paths(CatalogNodeModel node) => node.Images.Select(x => x.GetImagePath()).OrderBy(x => x).ToArray();

        [Fact]
        public async Task TwoFolders_AreImported_AndFoundInTheCatalogueWithTheirPaths()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var trips = catalogue.MakeFolder("Trips", "a.png", "b.png");
            var family = catalogue.MakeFolder("Family", "c.png");

            await catalogue.Importer.AddSilentNewFolderAsync(trips, catalogue.Nodes.RootFolder);
            await catalogue.Importer.AddSilentNewFolderAsync(family, catalogue.Nodes.RootFolder);
            // Polls until the All Photos shortcut counts all three images, so the assertions do
            // not race work that is still updating that count.
            await CatalogueFixture.WaitUntilAsync(() => catalogue.Shortcut(DefaultSmartFiltersEnum.AllPhotos).GetImagesCount() == 3);
            Assert.Equal(new[] { "Family", "Trips" }, catalogue.Nodes.RootFolder.Children.Select(x => x.Name).OrderBy(x => x));
            Assert.False(catalogue.Images.IsFoldersImporting);
            // Closing before the reopen makes the second open read the saved catalogue.
            await catalogue.CloseAsync();

            var reopened = await CatalogueFixture.OpenAsync(_root);
            // Folder nodes are looked up by their full disk path, so Trips must come back holding
            // both of its files.
            Assert.Equal(new[] { Path.Combine(trips, "a.png"), Path.Combine(trips, "b.png") }, Paths(reopened.Folder(trips)));
            Assert.Equal(new[] { Path.Combine(family, "c.png") }, Paths(reopened.Folder(family)));
            Assert.Equal(3, reopened.Shortcut(DefaultSmartFiltersEnum.AllPhotos).GetImagesCount());
            // The width is asserted only after the reopen, so it has to come back from the stored
            // catalogue.
            Assert.All(reopened.Folder(trips).Images, x => Assert.Equal(64, x.Width));
            reopened.Dispose();
        }

        [Fact]
        public async Task TheStartUpCounts_CountTheCataloguesImagesAndFolders()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var trips = catalogue.MakeFolder("Trips", "a.png", "b.png");
            await catalogue.Importer.AddSilentNewFolderAsync(trips, catalogue.Nodes.RootFolder);
            await catalogue.Importer.AddSilentNewFolderAsync(catalogue.MakeFolder("Family", "c.png"), catalogue.Nodes.RootFolder);
            await CatalogueFixture.WaitUntilAsync(() => catalogue.Shortcut(DefaultSmartFiltersEnum.AllPhotos).GetImagesCount() == 3);

            // Three images were imported and a.png is removed, so 2 images remain. Trips still
            // holds b.png, so both Trips and Family still count, giving 2 folders.
            await catalogue.Images.RemoveImagesFromCatalogImmediately(catalogue.Image(Path.Combine(trips, "a.png")).ToSingleItemList());

            Assert.Equal(2, catalogue.Images.GetTotalImagesCount());
            Assert.Equal(2, catalogue.Images.GetTotalRefFoldersCount());
            await catalogue.CloseAsync();
        }

        [Fact]
        public async Task FilesThatAreNoImages_StayOut_AndAreBlackListed()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Mixed", "good.png");
            // A file with a .jpg name but text content.
            File.WriteAllText(Path.Combine(folder, "notes.jpg"), "not an image");
            // A real 16 by 16 PNG. The test expects it to be black-listed like notes.jpg, while
            // good.png from MakeFolder is imported.
            CatalogueFixture.WritePng(Path.Combine(folder, "icon.png"), 16, 16);

            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);

            Assert.Equal(new[] { Path.Combine(folder, "good.png") }, Paths(catalogue.Folder(folder)));
            Assert.True(catalogue.BlackList.IsInBlackList(Path.Combine(folder, "notes.jpg")));
            Assert.True(catalogue.BlackList.IsInBlackList(Path.Combine(folder, "icon.png")));
            // GetFilteredFiles is expected to skip black-listed entries, leaving only good.png.
            Assert.Equal(new[] { "good.png" }, NodeManagerHelper.GetFilteredFiles(folder, catalogue.BlackList).Select(x => x.Name));
            // After the file is rewritten, its black-list entry is expected to stop matching, so a
            // changed file is no longer refused.
            File.WriteAllText(Path.Combine(folder, "notes.jpg"), "still not an image, but changed");
            Assert.False(catalogue.BlackList.IsInBlackList(Path.Combine(folder, "notes.jpg")));
            catalogue.Dispose();
        }

        [Fact]
        public async Task RatingFlagAndLabel_AreKept_AndARatingStepIsUndone()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Rated", "a.png", "b.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var a = catalogue.Image(Path.Combine(folder, "a.png"));
            var b = catalogue.Image(Path.Combine(folder, "b.png"));

            // Both images are rated 3 in one step, then a alone is rated 5 in a second step.
            await catalogue.Images.SetImagesRatingAttribute(new List<IDAMImageModel> { a, b }, 3, true);
            await catalogue.Images.SetImagesRatingAttribute(new List<IDAMImageModel> { a }, 5, true);
            // Undo reverts only the last step, so a goes back to 3 and b is untouched. Redo then
            // sets a to 5 again.
            catalogue.Operations.Undo();
            Assert.Equal((3, 3), (a.Rating, b.Rating));
            catalogue.Operations.Redo();
            a.SetImageFlag(ImageFlagType.Flagged);
            b.SetColorType(ImageColorType.Green);
            // The Picked shortcut fills after the flag is set, so the test polls for it. Only a,
            // the flagged image, is expected there.
            await CatalogueFixture.WaitUntilAsync(() => catalogue.Shortcut(DefaultSmartFiltersEnum.Picked).HasImages());
            Assert.Equal(new[] { a }, catalogue.Shortcut(DefaultSmartFiltersEnum.Picked).Images);
            await catalogue.CloseAsync();

            var reopened = await CatalogueFixture.OpenAsync(_root);
            var readA = reopened.Image(Path.Combine(folder, "a.png"));
            var readB = reopened.Image(Path.Combine(folder, "b.png"));
            // After the reopen, a keeps rating 5 and its flag with no color, and b keeps rating 3
            // and green with no flag.
            Assert.Equal((5, ImageFlagType.Flagged, ImageColorType.Uncolored), (readA.Rating, readA.ImageFlag, readA.ColorType));
            Assert.Equal((3, ImageFlagType.Unmarked, ImageColorType.Green), (readB.Rating, readB.ImageFlag, readB.ColorType));
            Assert.Equal(new[] { readA }, reopened.Shortcut(DefaultSmartFiltersEnum.Picked).Images);
            reopened.Dispose();
        }

        [Fact]
        public async Task AnAlbum_IsCreated_Filled_AndEmptied()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Holiday", "a.png", "b.png", "c.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            // Ordered by file name, so the first two entries are a.png and b.png.
            var images = catalogue.Folder(folder).Images.OrderBy(x => x.GetFileName()).ToList();

            catalogue.Nodes.RootCollection.CreateChildNode();
            // The second album is expected to be named Album 1, because the name Album is already
            // taken.
            catalogue.Nodes.RootCollection.CreateChildNode();
            var albums = catalogue.Nodes.RootCollection.Children.Cast<CollectionNodeModel>().ToList();
            Assert.Equal(new[] { "Album", "Album 1" }, albums.Select(x => x.Name));
            // Only a.png and b.png go into the first album. The second album is then removed, so
            // one album remains.
            await albums[0].BindImagesToNodeAsync(images.Take(2).ToList());
            await albums[0].RenameAsync("Best");
            albums[1].Remove();
            Assert.True(catalogue.Nodes.HasCollections());
            await catalogue.CloseAsync();

            var filled = await CatalogueFixture.OpenAsync(_root);
            var album = filled.Nodes.RootCollection.Children.Cast<CollectionNodeModel>().Single();
            Assert.Equal("Best", album.Name);
            Assert.Equal(new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png") }, Paths(album));
            album.UnbindImagesFromNode(album.Images.ToList());
            Assert.False(album.HasImages());
            await filled.CloseAsync();

            var emptied = await CatalogueFixture.OpenAsync(_root);
            // The album survives the reopen empty, and the folder still counts all 3 images.
            // Unbinding takes images out of the album only, not out of the catalogue.
            Assert.False(emptied.Nodes.RootCollection.Children.Single().HasImages());
            Assert.Equal(3, emptied.Folder(folder).GetImagesCount());
            emptied.Dispose();
        }

        [Fact]
        public async Task TrashedImages_LeaveAllPhotos_AndEmptyingTheTrashTakesThemOut()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Bin", "a.png", "b.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var a = catalogue.Image(Path.Combine(folder, "a.png"));

            await catalogue.Images.SetImagesTrashedAttribute(a.ToSingleItemList(), true, false);
            var trash = catalogue.Shortcut(DefaultSmartFiltersEnum.Trash);
            // The Trash shortcut is polled because it fills after the attribute is set.
            await CatalogueFixture.WaitUntilAsync(() => trash.HasImages());
            Assert.Equal(new[] { a }, trash.GetAllVisibleNodeImages());
            Assert.DoesNotContain(a, catalogue.Shortcut(DefaultSmartFiltersEnum.AllPhotos).GetAllVisibleNodeImages());
            // The folder counts 1 of its 2 images, so trashed images are left out of folder
            // counts.
            Assert.Equal(1, catalogue.Folder(folder).GetImagesCount());

            await catalogue.Images.EmptyTrashAsync();
            Assert.False(trash.HasImages());
            // Emptying the trash leaves the file on disk. After the reopen, only b.png is still in
            // the catalogue.
            Assert.True(File.Exists(Path.Combine(folder, "a.png")));
            await catalogue.CloseAsync();

            var reopened = await CatalogueFixture.OpenAsync(_root);
            Assert.Equal(new[] { Path.Combine(folder, "b.png") }, Paths(reopened.Folder(folder)));
            reopened.Dispose();
        }

        [Fact]
        public async Task AVirtualCopy_IsANewImageOfTheSameFile()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Copies", "a.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var original = catalogue.Image(Path.Combine(folder, "a.png"));
            IReadOnlyCollection<IDAMImageModel> added = null;
            // The handler keeps the collection the event passes, so the test can check that it
            // holds exactly the new copy.
            catalogue.Images.VirtualCopyAdded += x => added = x;

            var copy = (await catalogue.Images.CreateVirtualCopiesAsync(original.ToSingleItemList())).Single();

            Assert.Equal(new[] { copy }, added);
            Assert.NotEqual(original.Guid, copy.Guid);
            // The copy gets its own Guid but points at the same file. The folder then counts 2
            // images, before and after the reopen.
            Assert.Equal(original.GetImagePath(), copy.GetImagePath());
            Assert.True(copy.DBImage.UserAttributes.IsVirtualCopy);
            Assert.Equal(2, catalogue.Folder(folder).GetImagesCount());
            await catalogue.CloseAsync();

            var reopened = await CatalogueFixture.OpenAsync(_root);
            Assert.Equal(2, reopened.Folder(folder).GetImagesCount());
            reopened.Dispose();
        }

        [Fact]
        public async Task ABackup_IsWritten_AndABrokenCatalogueIsRestoredFromIt()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Kept", "a.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            // Backup storage is set to the catalogue's own directory. GetFilesBackups then looks
            // in the backup directory derived from that same path.
            catalogue.Backup.UpdateBackupStorage(Path.GetDirectoryName(catalogue.CatalogPath));
            await catalogue.Backup.BackupCatalogAsync(catalogue.CatalogPath);
            var backups = BackupHelper.GetFilesBackups(BackupHelper.GetBackupDirectoryPath(Path.GetDirectoryName(catalogue.CatalogPath)), catalogue.Paths.LuminarBackupExtension);
            Assert.Single(backups);
            await catalogue.CloseAsync();
            // After the close, the catalogue file is overwritten with text so the next load must
            // fail.
            File.WriteAllText(catalogue.CatalogPath, "broken");

            var broken = await CatalogueFixture.OpenAsync(_root);
            // The fixture still opens on the broken file, but an explicit load reports the
            // catalogue as not opened.
            Assert.False((await broken.DB.LoadCatalogAsync(broken.CatalogPath, PreviewNameGenerator.GetPreviewDbFilePath(broken.CatalogPath))).IsCatalogOpened);
            Assert.True(await broken.Backup.TryRestoreCatalogAsync(broken.CatalogPath, PreviewNameGenerator.GetPreviewDbFilePath(broken.CatalogPath), backups[0].FullPath));
            // Nodes are rebuilt from the restored catalogue before the folder is looked up.
            await broken.Nodes.InitNodesAsync(false);
            Assert.Equal(new[] { Path.Combine(folder, "a.png") }, Paths(broken.Folder(folder)));
            // The restore is expected to leave a file ending in .failed beside the catalogue.
            Assert.Contains(Directory.GetFiles(Path.GetDirectoryName(broken.CatalogPath)), x => x.EndsWith(".failed"));
            broken.Dispose();
        }

        [Fact]
        public async Task StoppingSmartSearch_WhileItWaitsForItsModels_EndsTheIndexation()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root, smartSearch: true);
            await catalogue.Importer.AddSilentNewFolderAsync(catalogue.MakeFolder("Trip", "sea.png"), catalogue.Nodes.RootFolder);
            // Waits until indexing has really started, so the stop below interrupts a running
            // indexation.
            await CatalogueFixture.WaitUntilAsync(() => catalogue.SmartSearch.IsIndexing);

            var stopped = catalogue.SmartSearch.StopAndWaitIndexationAsync();

            // Racing the stop against a 10 second delay turns a stop that never ends into a failed
            // assertion instead of a hung test.
            Assert.Same(stopped, await Task.WhenAny(stopped, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.False(catalogue.SmartSearch.IsIndexing);
            await catalogue.CloseAsync();
        }

        [Fact]
        public async Task MovedFilesAndFolders_AreFoundAgain()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var first = catalogue.MakeFolder("First", "a.png", "b.png");
            var second = catalogue.MakeFolder("Second");
            await catalogue.Importer.AddSilentNewFolderAsync(first, catalogue.Nodes.RootFolder);
            await catalogue.Importer.AddSilentNewFolderAsync(second, catalogue.Nodes.RootFolder);
            var a = catalogue.Image(Path.Combine(first, "a.png"));

            File.Move(Path.Combine(first, "a.png"), Path.Combine(second, "a.png"));
            // The update for First passes no added paths and a.png as removed, so a is marked
            // lost.
            catalogue.Nodes.UpdateRootRefFolderContent(new RefFolderUpdateParameters(catalogue.Folder(first), Array.Empty<string>(), new[] { Path.Combine(first, "a.png") }));
            Assert.True(a.IsLost);
            // The update for Second reports a.png as added. The catalogue is expected to match it
            // to the lost image a rather than create a new one, so a is found, its path changes,
            // and First keeps only b.
            catalogue.Nodes.UpdateRootRefFolderContent(new RefFolderUpdateParameters(catalogue.Folder(second), new[] { Path.Combine(second, "a.png") }, Array.Empty<string>()));

            Assert.False(a.IsLost);
            Assert.Equal(Path.Combine(second, "a.png"), a.GetImagePath());
            Assert.Equal(new[] { a }, catalogue.Folder(second).Images);
            Assert.Equal(1, catalogue.Folder(first).GetImagesCount());

            var moved = Path.Combine(_root, "Moved");
            Directory.Move(first, moved);
            // The whole First directory was moved, so its images are marked lost before
            // LocateFolder points the folder node at Moved. b.png is then expected to be found
            // there.
            catalogue.Images.SetImagesLostAttribute(catalogue.Folder(first).Images.ToList(), true);
            catalogue.Importer.LocateFolder(catalogue.Folder(first), moved);
            Assert.False(catalogue.Image(Path.Combine(moved, "b.png")).IsLost);
            await catalogue.CloseAsync();

            var reopened = await CatalogueFixture.OpenAsync(_root);
            Assert.Equal(new[] { Path.Combine(second, "a.png") }, Paths(reopened.Folder(second)));
            // After the reopen, the relocated folder is found by its new path, and no cached image
            // is still lost.
            Assert.Equal(new[] { Path.Combine(moved, "b.png") }, Paths(reopened.Folder(moved)));
            Assert.All(reopened.Storage.ImageCache.GetAll(), x => Assert.False(x.IsLost));
            reopened.Dispose();
        }
    }
}
