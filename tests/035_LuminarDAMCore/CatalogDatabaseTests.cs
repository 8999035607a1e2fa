/*
 * Exercises DBManager and DBContext against a real catalog file and previews database in a unique
 * temporary folder. Each manager wraps a DBContext built with a mocked catalog paths provider,
 * which points the cache and resource folders at that folder. The context also gets an application
 * version whose major number the catalog records. Tests write through the manager, await its
 * pending database operations and close its context before another context opens the same files to
 * read back. The last test runs CloudBackupManager over state and resource records and their files
 * and checks that the unused ones are removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using Luminar.DAM.Core;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Infrastructure.Interfaces;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class CatalogDatabaseTests : IDisposable
    {
        /// <summary>
        /// The folder is not created here, so Dispose deletes it only if something created it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "catalog-" + Guid.NewGuid().ToString("N"));
        private readonly Mock<IDAMCatalogPathsProvider> _catalogPaths = new Mock<IDAMCatalogPathsProvider>();
        /// <summary>
        /// One tracker shared by every context a test builds.
        /// </summary>
        private readonly DBUpdateTracker _tracker = new DBUpdateTracker();

        private string CatalogPath => Path.Combine(_root, "catalog.lmnr");

        private string PreviewsPath => Path.Combine(_root, "previews.db");

        public void Dispose()
        {
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        /// <summary>
        /// Only the major version varies; the catalog refuses a catalog stamped with a newer major.
        /// </summary>
        private DBManager CreateManager(int appMajorVersion = 1)
        {
            var appInfo = new Mock<IApplicationInfo>();
            appInfo.Setup(x => x.AppVersion).Returns(new Version(appMajorVersion, 0));
            // Cache files and the Resources folder both resolve inside _root, where the backup
            // test later looks for them.
            _catalogPaths.Setup(x => x.GetCacheFolderPath()).Returns(_root);
            _catalogPaths.Setup(x => x.GetCacheResourcesFolderPath()).Returns(Path.Combine(_root, "Resources"));
            return new DBManager(new DBContext(false, _catalogPaths.Object, null, null, null, appInfo.Object, null, _tracker));
        }

        /// <summary>
        /// Fixed 64 by 48 size; only the file name differs between images.
        /// </summary>
        private static AddNewImageArgs Image(string name) => new AddNewImageArgs { FileName = name, Width = 64, Height = 48 };

        [Fact]
        public async Task Catalog_IsCreated_Written_AndReadBackAfterReopening()
        {
            var manager = CreateManager();
            var opened = await manager.LoadCatalogAsync(CatalogPath, PreviewsPath);
            Assert.True(opened.IsCatalogOpened);
            // A catalog file that did not exist before this load counts as created in this
            // session.
            Assert.True(manager.IsCatalogCreatedInCurrentSession);
            // Opening records the catalog path with the paths provider.
            _catalogPaths.Verify(x => x.SetCatalogFilePath(CatalogPath));

            var folder = new DBPathWrapper { Id = 5, Path = new OSPath("photos") };
            // The images go into the folder with Id 5, which the direct read below queries.
            var images = manager.AddImagesToFolder(new List<AddNewImageArgs> { Image("a.jpg"), Image("b.jpg") }, new DBRefFolderWrapper(), folder);
            images[0].UserAttributes.Rating = 4;
            images[0].UserAttributes.Color = 2;
            manager.UpdateImagesAttributes(new[] { images[0].UserAttributes });
            // Pending operations are awaited and the context is closed, so the reopen below sees
            // every write.
            await manager.WaitDBOperationsAsync();
            manager.CloseDBContext();

            var reopened = CreateManager();
            Assert.True((await reopened.LoadCatalogAsync(CatalogPath, PreviewsPath)).IsCatalogOpened);
            // Reopening an existing file is not a creation.
            Assert.False(reopened.IsCatalogCreatedInCurrentSession);
            // A state record whose Guid is g1; the read-back checks nothing else of it.
            var state = await reopened.CreateImageStateAsync("state", "", "", "g1", false, "1", null, 1, null);
            var image = new Mock<Luminar.DAM.Core.Models.IDAMImageModel>();
            image.Setup(x => x.DBImage).Returns(images[0]);
            image.Setup(x => x.CurrentState).Returns(state);
            // The mock pairs the first image with the new state, and that pair is stored as the
            // image's current state.
            await reopened.SetImagesStatesAsync(new[] { image.Object });

            var current = await reopened.GetCurrentImageStateAsync(image.Object);
            Assert.Equal("g1", current.Guid);
            await reopened.WaitDBOperationsAsync();
            reopened.CloseDBContext();

            // A context opened directly, without a manager, reads what both sessions wrote.
            var context = new DBContext(false, _catalogPaths.Object, null, null, null, Mock.Of<IApplicationInfo>(x => x.AppVersion == new Version(1, 0)), null, _tracker);
            context.Open(CatalogPath, PreviewsPath);
            var read = context.GetImagesByPath(5);
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, read.Select(x => x.FileName));
            // The Guids given at insert survive the round trip, so each image keeps its identity
            // across sessions.
            Assert.Equal(images.Select(x => x.Guid), read.Select(x => x.Guid));
            // Rating 4 and colour 2 from the first session come back on the first image.
            Assert.Equal((4, 2), (read[0].UserAttributes.Rating, read[0].UserAttributes.Color));
            Assert.Equal("g1", context.GetCurrentImageState(read[0]).Guid);
        }

        [Fact]
        public async Task UserAttributes_AreKept_AndVirtualCopiesAreNumbered()
        {
            var manager = CreateManager();
            await manager.LoadCatalogAsync(CatalogPath, PreviewsPath);
            var image = manager.AddImagesToFolder(new List<AddNewImageArgs> { Image("a.jpg") }, new DBRefFolderWrapper(), new DBPathWrapper { Id = 1 })[0];
            image.UserAttributes.Marker = 1;
            image.UserAttributes.Trash = true;
            manager.UpdateImagesAttributes(new[] { image.UserAttributes });

            // Built before the wait but opened after it, so the attribute update is already stored
            // when it reads.
            var context = new DBContext(false, _catalogPaths.Object, null, null, null, Mock.Of<IApplicationInfo>(x => x.AppVersion == new Version(1, 0)), null, _tracker);
            await manager.WaitDBOperationsAsync();
            context.Open(CatalogPath, PreviewsPath);
            // The same image requested twice yields two copies, numbered 1 and 2.
            var copies = context.CreateVirtualsCopies(new List<IDBImageWrapper> { image, image });

            Assert.Equal(new[] { 1, 2 }, copies.Select(x => x.UserAttributes.VirtualCopyIndex));
            Assert.All(copies, x => Assert.True(x.UserAttributes.IsVirtualCopy));
            Assert.Equal(2, context.GetVirtualCopyCount(image));
            // The first copy's list of copies contains the second copy exactly once.
            Assert.Equal(1, context.GetVirtualCopiesForImage(copies[0]).Count(x => x.Id == copies[1].Id));
            // Copies take the source's marker and trash flag.
            Assert.Equal(1, copies[0].UserAttributes.Marker);
            Assert.True(copies[0].UserAttributes.Trash);
        }

        [Fact]
        public async Task NotACatalog_FailsToOpen_AndALaterVersionIsRefused()
        {
            Directory.CreateDirectory(_root);
            File.WriteAllText(CatalogPath, "not a catalog");
            var result = await CreateManager().LoadCatalogAsync(CatalogPath, PreviewsPath);
            Assert.False(result.IsCatalogOpened);
            // A text file at the catalog path does not open and is reported as an opening failure.
            Assert.True(result.IsDBOpeningFailed);

            File.Delete(CatalogPath);
            // With the text file gone, major version 3 creates a fresh catalog stamped with 3.
            var newer = CreateManager(appMajorVersion: 3);
            await newer.LoadCatalogAsync(CatalogPath, PreviewsPath);
            newer.CloseDBContext();
            Assert.Equal(3, newer.GetDBMajorVersion(CatalogPath));

            // Major 2 refuses the version-3 catalog, but this is not an opening failure: both
            // flags stay false.
            var older = await CreateManager(appMajorVersion: 2).LoadCatalogAsync(CatalogPath, PreviewsPath);
            Assert.False(older.IsCatalogOpened);
            Assert.False(older.IsDBOpeningFailed);
        }

        [Fact]
        public async Task CloudBackup_DeletesTheFilesOfStatesAndResourcesNoImageUses()
        {
            var manager = CreateManager();
            await manager.LoadCatalogAsync(CatalogPath, PreviewsPath);
            // One resource with path mask.bin and id r1. The state below lists r1, which links the
            // two.
            var resources = await manager.CreateResourcesAsync(new[] { new Resource(new OSPath("mask.bin"), "r1", 1, 0, 0) });
            var states = await manager.CreateImageStatesAsync(new[] { new DBImageStateData { Guid = "state-1", ResourcesIds = new List<string> { "r1" }, CloudId = "s1" } });
            Assert.Equal("mask.bin", (await manager.GetResourcesByHistoryStateIDAsync(states[0].Id)).Single().Path);
            // With no sync recorded the time reads as 0; the 42 set next reads back unchanged.
            Assert.Equal(0, await manager.GetLastSyncAtAsync(CloudSyncType.States));
            await manager.SetLastSyncAtAsync(CloudSyncType.States, 42);
            Assert.Equal(42, await manager.GetLastSyncAtAsync(CloudSyncType.States));
            // The state file is named after the state's Guid in the cache folder, and the resource
            // file after its path in Resources.
            File.WriteAllText(Path.Combine(_root, "state-1"), "{}");
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(_root, "Resources")).FullName, "mask.bin"), "mask");

            // No image uses state-1, so BackupResources treats both the state and its resource as
            // unused.
            new CloudBackupManager(manager, _catalogPaths.Object, new FileSystem()).BackupResources();

            Assert.False(File.Exists(Path.Combine(_root, "state-1")));
            Assert.False(File.Exists(Path.Combine(_root, "Resources", "mask.bin")));
            // The dangling lists are empty and lookups by cloud id return null, so the records
            // went along with the files.
            Assert.Empty(manager.GetCloudSyncDanglingImageStates());
            Assert.Null(await manager.GetImageStateByCloudIdAsync("s1"));
            Assert.Empty(manager.GetCloudSyncDanglingResources());
            Assert.Null(await manager.GetResourceByCloudIdAsync("r1"));
        }
    }
}
