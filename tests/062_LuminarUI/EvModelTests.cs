/*
 * Builds a real catalogue in a temporary folder, adds one image for each set of shot values, and
 * checks the exposure difference in stops that the HDR model gives each image. AddImagesAsync goes
 * through the catalogue manager, so every image model carries its shot values the way the program
 * stores them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.UI.Models;
using Moq;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The HDR merge panel's exposure of each bracketed shot, from the shot values kept in the catalogue.
    /// </summary>
    public class EvModelTests : IDisposable
    {
        /// <summary>
        /// A fresh temp folder for each test, holding the catalogue, its previews database and the
        /// photos folder.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("ev-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task Brackets_AreMeasuredInStopsFromTheMiddleExposure()
        {
            // Worked against 1/250 s, f/8, ISO 100, which comes out at 0: 1/1000 s lets in a
            // quarter of the light, log2(1/4) = -2; ISO 400 is four times the gain, +2; f/4 halves
            // the f-number and so gives four times the light, +2.
            var images = await AddImagesAsync(
                new DBExivImgAttribWrapper { ShutterSpeed = 1 / 250f, Aperture = 8, IsoSpeed = 100 },
                new DBExivImgAttribWrapper { ShutterSpeed = 1 / 1000f, Aperture = 8, IsoSpeed = 100 },
                new DBExivImgAttribWrapper { ShutterSpeed = 1 / 250f, Aperture = 8, IsoSpeed = 400 },
                new DBExivImgAttribWrapper { ShutterSpeed = 1 / 250f, Aperture = 4, IsoSpeed = 100 },
                new DBExivImgAttribWrapper());

            var result = new EvModel().CalculateImagesEv(images);

            // Results keep the input order and carry the same image objects.
            Assert.Equal(images, result.Select(x => x.Item1));
            // Two stops darker, the middle shot, two stops brighter by ISO and by aperture; no shot values: 0.
            Assert.Equal(new[] { 0d, -2d, 2d, 2d, 0d }, result.Select(x => x.Item2));
        }

        private async Task<List<IDAMImageModel>> AddImagesAsync(params DBExivImgAttribWrapper[] shots)
        {
            var photos = Directory.CreateDirectory(Path.Combine(_root, "photos")).FullName;
            // The context gets only a 1.0 app version and an update tracker; the other services
            // stay null.
            var context = new DBContext(false, Mock.Of<IDAMCatalogPathsProvider>(), null, null, null, Mock.Of<IApplicationInfo>(x => x.AppVersion == new Version(1, 0)), null, new DBUpdateTracker());
            var manager = new DBManager(context);
            await manager.LoadCatalogAsync(Path.Combine(_root, "catalog.lmnr"), Path.Combine(_root, "previews.db"));
            var pathManager = new PathManager(null, null, null);
            // The photos folder is stored as a volume plus a path without the volume.
            var volume = pathManager.GetVolumeModelForPath(photos);
            var dbPath = new DBPathWrapper { Id = 3, Path = volume.GetPathWithoutVolume(photos) };
            foreach (var shot in shots)
            {
                (shot.CameraName, shot.CameraModel, shot.LensMaker, shot.LensPrettyName) = ("", "", "", "");
            }
            // Each shot becomes an 8 by 8 image named by its index, 0.jpg to 4.jpg here.
            var args = shots.Select((shot, i) => new AddNewImageArgs { FileName = $"{i}.jpg", Width = 8, Height = 8, ExivAttributes = shot }).ToList();
            var folder = new FolderPathModel(manager, pathManager, dbPath, volume);
            // Each stored record is wrapped in a DAMImageModel over the folder model, because the
            // HDR model takes image models rather than records.
            return manager.AddImagesToFolder(args, new DBRefFolderWrapper(), dbPath)
                          .Select(record => (IDAMImageModel)new DAMImageModel(null, record, manager, null, null, folder, null, new ImageModelEventsGroup()))
                          .ToList();
        }
    }
}
