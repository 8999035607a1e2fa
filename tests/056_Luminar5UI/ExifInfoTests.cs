/*
 * Checks what the library panel's EXIF view model shows for the selected image: name, size, date,
 * dimensions, shot values, camera and lens. AddImageAsync builds a real catalogue database in a
 * temp folder and adds one image record with chosen size and EXIF values, then wraps it in a
 * DAMImageModel. Each test publishes SelectedImageModelChanged on a shared EventAggregator and
 * reads the view model's strings, which are filled from that event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Plugin;
using DBCoreWinWrapper;
using Luminar.DAM.Core;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Library;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.Luminar5UI
{
    public class ExifInfoTests : IDisposable
    {
        /// <summary>
        /// Not created here; AddImageAsync or the catalogue fixture creates it before Dispose
        /// deletes it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "exif-" + Guid.NewGuid().ToString("N"));
        private readonly EventAggregator _events = new EventAggregator();

        public void Dispose() => Directory.Delete(_root, true);

        private async Task<IDAMImageModel> AddImageAsync(long fileSize, DBExivImgAttribWrapper exif)
        {
            // CreateDirectory also creates _root, since it makes every missing parent.
            var photos = Directory.CreateDirectory(Path.Combine(_root, "photos")).FullName;
            // The file on disk is one byte; the size shown comes from FileSize in the record, not
            // from this file.
            File.WriteAllBytes(Path.Combine(photos, "a.jpg"), new byte[] { 1 });
            var context = new DBContext(false, Mock.Of<IDAMCatalogPathsProvider>(), null, null, null, Mock.Of<IApplicationInfo>(x => x.AppVersion == new Version(1, 0)), null, new DBUpdateTracker());
            var manager = new DBManager(context);
            // The catalogue and previews files both live under the temp root, so Dispose removes
            // them.
            await manager.LoadCatalogAsync(Path.Combine(_root, "catalog.lmnr"), Path.Combine(_root, "previews.db"));
            var pathManager = new PathManager(null, null, null);
            var volume = pathManager.GetVolumeModelForPath(photos);
            var dbPath = new DBPathWrapper { Id = 3, Path = volume.GetPathWithoutVolume(photos) };
            var args = new AddNewImageArgs { FileName = "a.jpg", Width = 80, Height = 60, FileSize = fileSize, ExivAttributes = exif };
            // A single image is added, so the first returned record is that image.
            var record = manager.AddImagesToFolder(new List<AddNewImageArgs> { args }, new DBRefFolderWrapper(), dbPath)[0];
            return new DAMImageModel(null, record, manager, null, null, new FolderPathModel(manager, pathManager, dbPath, volume), null, new ImageModelEventsGroup());
        }

        [Fact]
        public async Task SelectedImage_ShowsItsFileSizeDateAndShot()
        {
            var taken = new DateTimeOffset(2024, 5, 17, 10, 20, 30, TimeSpan.Zero);
            // 1536 bytes is 1.5 KB, and the test expects "1 KB", so the fraction is dropped from
            // the shown size.
            var image = await AddImageAsync(1536, new DBExivImgAttribWrapper
            {
                DateTime = taken.ToUnixTimeSeconds(), IsoSpeed = 200, ShutterSpeed = 0.004f, MinFocalLength = 24, MaxFocalLength = 70,
                CameraName = "Maker ", CameraModel = "Model", LensMaker = "", LensPrettyName = ""
            });
            var info = new ExifInfoViewModel(_events, Mock.Of<IPluginManager>());
            // Before any selection the dimensions read "0 x 0px".
            Assert.Equal("0 x 0px", info.FileDimensions);

            _events.GetEvent<SelectedImageModelChanged>().Publish(new SelectedImageChangedParameters(image, null));

            Assert.Same(image, info.SelectedImage);
            Assert.Equal("a.jpg", info.FileName);
            Assert.Equal("1 KB", info.FileSize);
            // The expected text is built from the local time of the stored instant, so the check
            // holds in any time zone.
            Assert.Equal(taken.LocalDateTime.ToString("dd MMM yyyy, HH:mm:ss"), info.FileDate);
            Assert.Equal("80 x 60px", info.FileDimensions);
            Assert.Equal("ISO 200", info.ISO);
            Assert.Equal("1/250 s", info.ShutterSpeed);
            Assert.Equal("Lens: 24 - 70 mm", info.LensFullName);
        }

        [Fact]
        public async Task AnImportedImage_WhoseFileNamesNoCamera_ShowsNoCameraAndNoLens()
        {
            var catalogue = await Tests.LuminarDAMCore.CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Plain", "a.png");
            // Imported through the normal importer, so the record carries whatever metadata the
            // importer found for a plain image with no camera.
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var info = new ExifInfoViewModel(_events, Mock.Of<IPluginManager>());

            _events.GetEvent<SelectedImageModelChanged>().Publish(new SelectedImageChangedParameters(catalogue.Image(Path.Combine(folder, "a.png")), null));

            Assert.Equal(("a.png", "64 x 64px"), (info.FileName, info.FileDimensions));
            // No camera and no lens data both show "No Data".
            Assert.Equal(("Camera: No Data", "Lens: No Data"), (info.CameraFullName, info.LensFullName));
            catalogue.Dispose();
        }

        [Fact]
        public async Task PluginModeAndMissingShotValues_ShowTheHostNameAndDashes()
        {
            var image = await AddImageAsync(10, new DBExivImgAttribWrapper { CameraName = "", CameraModel = "", LensMaker = "", LensPrettyName = "", EV = -999f });
            // In plugin mode the file name comes from the plugin manager's OriginalImageName, not
            // from the record's file name.
            var plugin = Mock.Of<IPluginManager>(x => x.IsPluginMode && x.OriginalImageName == "host.psd");
            var info = new ExifInfoViewModel(_events, plugin);

            _events.GetEvent<SelectedImageModelChanged>().Publish(new SelectedImageChangedParameters(image, null));

            Assert.Equal("host.psd", info.FileName);
            // Values left unset show a dash in their place, and an EV of -999 also shows as "-
            // ev"; ISOIsEmpty and ExposureValueIsEmpty report the same state.
            Assert.Equal(("ISO -", "f -", "- ev", "- mm", "- s"), (info.ISO, info.Aperture, info.ExposureValue, info.FocalLength, info.ShutterSpeed));
            Assert.True(info.ISOIsEmpty && info.ExposureValueIsEmpty);
        }
    }
}
