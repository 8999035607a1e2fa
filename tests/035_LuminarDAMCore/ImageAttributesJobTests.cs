using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Interfaces;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class ImageAttributesJobTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "attributes-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(_root, true);

        private DBContext CreateContext() =>
            new DBContext(false, Mock.Of<IDAMCatalogPathsProvider>(), Mock.Of<IApplicationInfo>(x => x.AppVersion == new Version(1, 0)), new DBUpdateTracker());

        [Fact]
        public async Task RatingFlagLabelAndTrash_AreKeptInTheCatalog_AndReadBack()
        {
            var catalog = Path.Combine(_root, "catalog.lmnr");
            var previews = Path.Combine(_root, "previews.db");
            var photos = Directory.CreateDirectory(Path.Combine(_root, "photos")).FullName;
            File.WriteAllBytes(Path.Combine(photos, "a.jpg"), new byte[] { 1 });
            var manager = new DBManager(CreateContext());
            await manager.LoadCatalogAsync(catalog, previews);
            var pathManager = new PathManager();
            var volume = pathManager.GetVolumeModelForPath(photos);
            var dbPath = new DBPathWrapper { Id = 3, Path = volume.GetPathWithoutVolume(photos) };
            var record = manager.AddImagesToFolder(new List<AddNewImageArgs> { new AddNewImageArgs { FileName = "a.jpg", Width = 80, Height = 60 } }, new DBRefFolderWrapper(), dbPath)[0];
            var events = new ImageModelEventsGroup();
            var changed = 0;
            events.ImagesChanged.Subscribe(_ => changed++);
            var image = new DAMImageModel(null, record, manager, null, null, new FolderPathModel(manager, pathManager, dbPath, volume), null, events);

            image.SetRating(5);
            image.SetImageFlag(ImageFlagType.Rejected);
            image.SetColorType(ImageColorType.Green);
            image.SetTrashed(true);
            await manager.WaitDBOperationsAsync();
            manager.CloseDBContext();

            Assert.Equal(4, changed);
            Assert.Equal(Path.Combine(photos, "a.jpg"), image.GetImagePath());
            Assert.True(image.GetIsImageAccessible());
            var context = CreateContext();
            context.Open(catalog, previews);
            var read = context.GetImagesByPath(3)[0].UserAttributes;
            Assert.Equal((5, (int)ImageFlagType.Rejected, (int)ImageColorType.Green, true), (read.Rating, read.Marker, read.Color, read.Trash));
            Assert.NotEqual(0, read.TrashedDate);
        }
    }
}
