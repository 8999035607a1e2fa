using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Preview;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// The catalogue's previews: kept in its previews folder by the disk cache, with their records
    /// in the previews' database, and read back through the preview manager.
    /// </summary>
    public class PreviewCacheTests : IDisposable
    {
        private static readonly byte[] PreviewBytes = { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
        private readonly string _root = Directory.CreateTempSubdirectory("previews-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        private static async Task<(CatalogueFixture, IDAMImageModel)> OpenWithImageAsync(string root)
        {
            var catalogue = await CatalogueFixture.OpenAsync(root);
            var folder = catalogue.MakeFolder("Trips", "a.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            return (catalogue, catalogue.Image(Path.Combine(folder, "a.png")));
        }

        private static string WritePreview(CatalogueFixture catalogue, IDAMImageModel image, PreviewSizeEnum size, DAMPreviewDiskCacheManager diskCache)
        {
            catalogue.CatalogPaths.TryGetCurrentCatalogFolderPath(out var folder);
            var previewId = PreviewNameGenerator.GetCachePreviewId(image.Guid, size.GetPixelSize(), image.CurrentState?.Hash);
            using var stream = new MemoryStream(PreviewBytes);
            diskCache.AddImage(imageStream: stream, path: PreviewNameGenerator.GetPreviewFilePathById(folder, previewId), previewId: previewId, imageGuid: image.Guid, previewSize: size, priority: PriorityEnum.Low);
            return PreviewNameGenerator.GetPreviewFilePathById(folder, previewId);
        }

        [Fact]
        public async Task APreviewWrittenToTheDiskCache_IsReadBackThroughThePreviewManager()
        {
            var (catalogue, image) = await OpenWithImageAsync(_root);
            var memoryCache = new PreviewMemoryCache();
            var manager = new PreviewManager(memoryCache, new DAMPreviewDiskCacheManager(catalogue.CatalogPaths), null, null, catalogue.CatalogPaths, null);
            WritePreview(catalogue, image, PreviewSizeEnum.Small, new DAMPreviewDiskCacheManager(catalogue.CatalogPaths));

            Assert.True(manager.IsPreviewInDiskCache(image, PreviewSizeEnum.Small));
            Assert.False(manager.IsPreviewInMemoryCache(image, PreviewSizeEnum.Small));
            Assert.Equal(Convert.ToBase64String(PreviewBytes), await manager.GetBase64PreviewAsync(PreviewSizeEnum.Small, image));
            Assert.True(manager.IsPreviewInMemoryCache(image, PreviewSizeEnum.Small));
            catalogue.Dispose();
        }

        [Fact]
        public async Task AMissingPreview_GivesNone()
        {
            var (catalogue, image) = await OpenWithImageAsync(_root);
            var manager = new PreviewManager(new PreviewMemoryCache(), new DAMPreviewDiskCacheManager(catalogue.CatalogPaths), null, null, catalogue.CatalogPaths, null);
            File.Delete(image.GetImagePath());

            Assert.Null(await manager.GetEqualOrLesserPreviewFromMemoryCacheAsync(image, PreviewSizeEnum.Large));
            Assert.Null(await manager.GetEqualOrLesserPreviewFromDiskCacheAsync(image, PreviewSizeEnum.Large));
            Assert.Null(await manager.GetBase64PreviewAsync(PreviewSizeEnum.Large, image));
            Assert.Equal(string.Empty, await manager.GetImageBase64FromPreviewAsync(null, CancellationToken.None));
            catalogue.Dispose();
        }

        [Fact]
        public async Task PreviewsOfRemovedImages_AndOfACatalogueWithoutPreviewRecords_AreCleaned()
        {
            var (catalogue, image) = await OpenWithImageAsync(_root);
            var diskCache = new DAMPreviewDiskCacheManager(catalogue.CatalogPaths);
            var kept = WritePreview(catalogue, image, PreviewSizeEnum.Small, diskCache);

            await diskCache.CleanAllPreviewsIfSecondaryDBIsEmpty();
            diskCache.CleanPreviewsOfRemovedImages(new[] { image.Guid });
            Assert.True(File.Exists(kept));

            diskCache.CleanPreviewsOfRemovedImages(Array.Empty<string>());
            Assert.False(File.Exists(kept));

            kept = WritePreview(catalogue, image, PreviewSizeEnum.Small, diskCache);
            File.Delete(PreviewNameGenerator.GetPreviewDbFilePath(catalogue.CatalogPath));
            await new DAMPreviewDiskCacheManager(catalogue.CatalogPaths).CleanAllPreviewsIfSecondaryDBIsEmpty();
            Assert.False(File.Exists(kept));
            catalogue.Dispose();
        }
    }
}
