/*
 * The tests lay out overlay packs on disk. A category folder named by a guid has a config.json
 * listing overlay guids. Each overlay folder holds its own config.json pointing at texture.png
 * with its properties, and optionally localizations/en.strings with a display name. The
 * deserializer runs over a recording factory, so every overlay it accepts ends up as one tuple.
 * Adding to the image goes through OverlaysManager and LayerManipulator to a mocked composer, with
 * a real cache manager and event aggregator. Cache removal is checked through the cached files'
 * names.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Managers;
using Tests.CommonCore;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar5.Core.Layers;
using Luminar5.Core.Overlays;
using Luminar5.Core.Overlays.Factories;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Serialization;
using MiplWrapper;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// Overlay packs read from their folders (a category's config lists its overlays, each with its
    /// own config and strings), an overlay added to the image as a layer with its settings, and a
    /// removed overlay's cached preview deleted. The overlay models themselves hold a WPF preview, so
    /// the factory that makes them is stood in for.
    /// </summary>
    public class OverlaysTests : IDisposable
    {
        /// <summary>
        /// CreateTempSubdirectory makes a new uniquely named folder with this prefix for every test
        /// instance.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("overlays-tests").FullName;
        private readonly RecordingFactory _factory = new();
        private readonly OverlaysDeserializer _deserializer;
        private readonly IFileSystem _fileSystem = new FileSystem();

        public OverlaysTests()
        {
            var paths = new Mock<IPathsProvider>();
            paths.Setup(x => x.GetProfilesFolderPath()).Returns(_root);
            paths.Setup(x => x.GetAppSettingsFolder()).Returns(_root);
            // The Purchased and Membership folders are never created; the tests read only the Free
            // folder.
            paths.Setup(x => x.GetPurchasedOverlaysFolderPath()).Returns(Path.Combine(_root, "Purchased"));
            paths.Setup(x => x.GetXMembershipOverlaysFolderPath()).Returns(Path.Combine(_root, "Membership"));
            _deserializer = new OverlaysDeserializer(_factory, paths.Object, _fileSystem, Mock.Of<IAssetsLoader>(),
                Mock.Of<ILicenseChecker>(), Mock.Of<IExtensionsManager>());
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void AnOverlayIsReadWithTheSettingsOfItsConfigAndItsTranslatedName()
        {
            var free = Path.Combine(_root, "Free");
            WriteCategory(free, out var overlayDir);
            var overlay = WriteOverlay(overlayDir, "{\"opacity\":\"0.75\",\"blend\":\"Multiply\"}", "Scratches");

            // The out value is discarded; the assertions read what the factory recorded.
            Assert.True(_deserializer.TryDeserializeOverlays(_fileSystem.DirectoryInfo.New(free), out _));

            var read = Assert.Single(_factory.Overlays);
            // The string "0.75" is parsed to 0.75f and "Multiply" to MiplBlendMode.Multiply. The
            // scale mode is absent, so it stays at its default. The path is the full path of
            // texture.png, and the name comes from en.strings.
            Assert.Equal((overlay, "Scratches", OverlayType.Free, Path.Combine(overlayDir, "texture.png"), 0.75f, MiplBlendMode.Multiply, default(ScaleMode)), read);
        }

        [Fact]
        public void AnOverlayWithoutSettingsGetsTheDefaultsAndABrokenCategoryIsSkipped()
        {
            var free = Path.Combine(_root, "Free");
            WriteCategory(free, out var goodDir);
            // With no name there is no localizations folder, so the name falls back to "texture",
            // the texture file's name without its extension. The empty properties give opacity 0.5
            // and Normal blending.
            var overlay = WriteOverlay(goodDir, "{}", null);
            WriteCategory(free, out var brokenDir);
            // GetDirectoryName of the overlay folder is its category folder. That category's
            // config is replaced with invalid JSON, yet the read still reports success and keeps
            // only the good overlay.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(brokenDir)!, "config.json"), "{ not json");

            Assert.True(_deserializer.TryDeserializeOverlays(_fileSystem.DirectoryInfo.New(free), out _));

            var read = Assert.Single(_factory.Overlays);
            // The cast makes the expected tuple's last element IMiplBlendMode, the same type as
            // read.BlendMode, so both tuples have one type.
            Assert.Equal((overlay, "texture", 0.5f, (IMiplBlendMode)MiplBlendMode.Normal), (read.Guid, read.Name, read.Opacity, read.BlendMode));
        }

        [Fact]
        public void AnOverlayAddedToTheImageBecomesALayerOfItsCachedCopy()
        {
            // This prepares the shared test environment whose Paths the cache manager below uses.
            CoreTestEnvironment.Ensure();
            var cache = new CacheManager(CoreTestEnvironment.Paths);
            var texture = Path.Combine(_root, "overlay.png");
            File.WriteAllBytes(texture, new byte[] { 1 });
            string layerPath = null;
            var composer = new Mock<IImageComposer>();
            var composers = new Mock<IImageComposerStorage>();
            composers.Setup(x => x.CurrentImageComposer).Returns(composer.Object);
            var events = new EventAggregator();
            bool? splitCompare = null;
            // The true argument keeps a strong reference to the lambda, which Prism would
            // otherwise hold only weakly. splitCompare stays null unless the event is published.
            events.GetEvent<SplitCompareEnabled>().Subscribe(x => splitCompare = x, true);
            var manager = new OverlaysManager(Mock.Of<IInstrumentCollapser>(), new LayerManipulator(composers.Object, events));

            // The setup matches only ScaleMode.AspectFit while the call passes ScaleMode.Fit, so
            // Fit must reach the composer as AspectFit. Otherwise the callback never runs,
            // layerPath stays null and ReadAllBytes below throws.
            composer.Setup(x => x.CreateLayer(It.IsAny<string>(), 0.75f, MiplBlendMode.Multiply, ScaleMode.AspectFit))
                .Callback((string path, float _, IMiplBlendMode _, ScaleMode _) => layerPath = path);

            manager.AddOverlayToImage(new ResourceInfo(texture, "Grunge"), 0.75f, MiplBlendMode.Multiply, ScaleMode.Fit, cache);
            // The texture file does not exist, so no second layer may be created, as the
            // Times.Once check shows.
            manager.AddOverlayToImage(new ResourceInfo(Path.Combine(_root, "missing.png"), "Grunge"), 0.75f, MiplBlendMode.Multiply, ScaleMode.Fit, cache);

            composer.Verify(x => x.CreateLayer(It.IsAny<string>(), It.IsAny<float>(), It.IsAny<IMiplBlendMode>(), It.IsAny<ScaleMode>()), Times.Once);
            // The layer is made from a cached copy with the same bytes, not from the original
            // file.
            Assert.NotEqual(texture, layerPath);
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(layerPath));
            // False, not null, shows the split compare event was published with false.
            Assert.False(splitCompare);
        }

        [Fact]
        public void ARemovedOverlaysCachedPreviewIsDeleted()
        {
            var cache = Directory.CreateDirectory(Path.Combine(_root, "cache")).FullName;
            // Cached previews are named parentFolder_fileName, so Grunge/a.png maps to
            // Grunge_a.png. Other_a.png shares the file name but not the folder, and must survive.
            File.WriteAllBytes(Path.Combine(cache, "Grunge_a.png"), new byte[] { 1 });
            File.WriteAllBytes(Path.Combine(cache, "Other_a.png"), new byte[] { 1 });
            var paths = new Mock<IDAMPathsProvider>();
            paths.Setup(x => x.GetTextureCacheFolderPath()).Returns(cache);

            new OverlaysCacheManager(paths.Object, null).RemoveTexureFromCache(Path.Combine(_root, "Grunge", "a.png"));

            Assert.False(File.Exists(Path.Combine(cache, "Grunge_a.png")));
            Assert.True(File.Exists(Path.Combine(cache, "Other_a.png")));
        }

        /// <summary>
        /// Records the overlays it is asked for; it makes no model (an overlay model holds a WPF
        /// preview).
        /// </summary>
        private class RecordingFactory : IOverlaysFactory
        {
            /// <summary>
            /// The elements follow CreateOverlay's parameters; the file info is reduced to its full
            /// path, and previewInfo is not kept.
            /// </summary>
            public System.Collections.Generic.List<(Guid Guid, string Name, OverlayType Type, string Path, float Opacity, IMiplBlendMode BlendMode, ScaleMode ScaleMode)> Overlays { get; } = new();

            public IOverlayModel CreateOverlay(Guid guid, string name, OverlayType overlayType, IFileInfo fileInfo, float opacity,
                IMiplBlendMode blendMode, ScaleMode scaleMode, IFileInfo previewInfo = null)
            {
                Overlays.Add((guid, name, overlayType, fileInfo.FullName, opacity, blendMode, scaleMode));
                // The first two tests show the deserializer still reports success when every model
                // it gets back is null.
                return null;
            }

            public IOverlayModel CreateUserOverlay(IFileInfo fileInfo) => null;

            public IOverlayCategoryModel CreateOverlayCategory(Guid guid, string name, OverlayType overlayType, string description,
                System.Collections.Generic.List<OverlayPack> packs) => null;

            public System.Collections.Generic.KeyValuePair<Guid, IOverlayCategoryModel> GetXMembershipCategory() => default;

            public System.Collections.Generic.KeyValuePair<Guid, IOverlayCategoryModel> GetPurchasedCategory() => default;
        }

        /// <summary>
        /// Creates a guid-named category folder whose config names it by that guid and lists one
        /// new overlay guid. It also creates that overlay's folder, which is returned through
        /// overlayDir; WriteOverlay fills it.
        /// </summary>
        private static void WriteCategory(string root, out string overlayDir)
        {
            var guid = Guid.NewGuid();
            var overlay = Guid.NewGuid();
            var dir = Path.Combine(root, guid.ToString());
            overlayDir = Path.Combine(dir, overlay.ToString());
            Directory.CreateDirectory(overlayDir);
            // Doubled braces in the interpolated string yield literal braces, giving
            // {"identifier":"<category>","items":["<overlay>"]}.
            File.WriteAllText(Path.Combine(dir, "config.json"), $"{{\"identifier\":\"{guid}\",\"items\":[\"{overlay}\"]}}");
        }

        /// <summary>
        /// Returns a new identifier unrelated to the folder's name. The first test expects this
        /// value as the overlay's guid, so the guid is read from the config, not from the folder
        /// name.
        /// </summary>
        private static Guid WriteOverlay(string dir, string properties, string name)
        {
            var guid = Guid.NewGuid();
            File.WriteAllText(Path.Combine(dir, "config.json"),
                $"{{\"identifier\":\"{guid}\",\"path\":\"texture.png\",\"properties\":{properties}}}");
            File.WriteAllBytes(Path.Combine(dir, "texture.png"), new byte[] { 1 });
            if (name != null)
            {
                Directory.CreateDirectory(Path.Combine(dir, "localizations"));
                // Writes one strings-file entry, such as "Name" = "Scratches";.
                File.WriteAllText(Path.Combine(dir, "localizations", "en.strings"), $"\"Name\" = \"{name}\";");
            }
            return guid;
        }
    }
}
