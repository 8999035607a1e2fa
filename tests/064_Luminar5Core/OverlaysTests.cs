using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Containers;
using Luminar5.Core.Overlays;
using Luminar5.Core.Overlays.Dialogs;
using Luminar5.Core.Overlays.Factories;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Notifiers;
using Luminar5.Core.Overlays.Serialization;
using MiplWrapper;
using Moq;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// Overlay packs read from their folders (a category's config lists its overlays, each with its
    /// own config and strings), and an overlay added to the image with the settings it was read with.
    /// </summary>
    public class OverlaysTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("overlays-tests").FullName;
        private readonly Mock<ILayerManipulator> _layers = new();
        private readonly OverlaysCreator _factory;
        private readonly OverlaysDeserializer _deserializer;
        private readonly IFileSystem _fileSystem = new FileSystem();

        public OverlaysTests()
        {
            var paths = new Mock<IPathsProvider>();
            paths.Setup(x => x.GetProfilesFolderPath()).Returns(_root);
            paths.Setup(x => x.GetAppSettingsFolder()).Returns(_root);
            paths.Setup(x => x.GetPurchasedOverlaysFolderPath()).Returns(Path.Combine(_root, "Purchased"));
            paths.Setup(x => x.GetXMembershipOverlaysFolderPath()).Returns(Path.Combine(_root, "Membership"));
            var notifier = new OverlaysNotifier();
            var manager = new OverlaysManager(Mock.Of<IInstrumentCollapser>(), _layers.Object);
            var mainContainer = new MainContainer(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>());
            _factory = new OverlaysCreator(Mock.Of<IOverlayDialog>(), notifier, notifier, Mock.Of<IOverlaysCacheManager>(),
                manager, Mock.Of<IExtensionsManager>(), Mock.Of<IHintExecutor>(), Mock.Of<IFreemiumFeatureHelper>(), mainContainer);
            _deserializer = new OverlaysDeserializer(_factory, paths.Object, _fileSystem, Mock.Of<IAssetsLoader>(),
                Mock.Of<ILicenseChecker>(), Mock.Of<IExtensionsManager>());
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void AFreeCategoryIsReadAndItsOverlayIsAddedWithItsSettings()
        {
            var free = Path.Combine(_root, "Free");
            var category = WriteCategory(free, "Grunge", out var overlayDir);
            WriteOverlay(overlayDir, "{\"opacity\":\"0.75\",\"blend\":\"Multiply\"}", "Scratches");

            Assert.True(_deserializer.TryDeserializeOverlays(_fileSystem.DirectoryInfo.New(free), out var categories));

            var read = Assert.Single(categories);
            Assert.Equal(category, read.Guid);
            Assert.Equal("Grunge", read.LocalizedName);
            var overlay = Assert.Single(read.Children);
            Assert.Equal("Scratches", overlay.LocalizedName);
            Assert.Equal(0.75f, overlay.Opacity);
            Assert.Equal(MiplBlendMode.Multiply, overlay.BlendMode);

            read.AddOverlayToImage(overlay);

            _layers.Verify(x => x.CreateLayer(Path.Combine(overlayDir, "texture.png"), 0.75f, MiplBlendMode.Multiply,
                default(ScaleMode), It.IsAny<ICacheManager>(), false));
        }

        [Fact]
        public void ABrokenOverlayIsSkippedAndACategoryWithNoneLeftIsDropped()
        {
            var free = Path.Combine(_root, "Free");
            WriteCategory(free, "Grunge", out var goodDir);
            WriteOverlay(goodDir, "{}", null);
            WriteCategory(free, "Broken", out var brokenDir);
            File.WriteAllText(Path.Combine(brokenDir, "config.json"), "{ not json");

            Assert.True(_deserializer.TryDeserializeOverlays(_fileSystem.DirectoryInfo.New(free), out var categories));

            var read = Assert.Single(categories);
            var overlay = Assert.Single(read.Children);
            Assert.Equal("texture", overlay.LocalizedName);
            Assert.Equal(0.5f, overlay.Opacity);
            Assert.Equal(MiplBlendMode.Normal, overlay.BlendMode);
        }

        private static Guid WriteCategory(string root, string name, out string overlayDir)
        {
            var guid = Guid.NewGuid();
            var overlay = Guid.NewGuid();
            var dir = Path.Combine(root, guid.ToString());
            overlayDir = Path.Combine(dir, overlay.ToString());
            Directory.CreateDirectory(Path.Combine(dir, "localizations"));
            Directory.CreateDirectory(overlayDir);
            File.WriteAllText(Path.Combine(dir, "config.json"), $"{{\"identifier\":\"{guid}\",\"items\":[\"{overlay}\"]}}");
            File.WriteAllText(Path.Combine(dir, "localizations", "en.strings"), $"\"Name\" = \"{name}\";");
            return guid;
        }

        private static void WriteOverlay(string dir, string properties, string name)
        {
            File.WriteAllText(Path.Combine(dir, "config.json"),
                $"{{\"identifier\":\"{Guid.NewGuid()}\",\"path\":\"texture.png\",\"properties\":{properties}}}");
            File.WriteAllBytes(Path.Combine(dir, "texture.png"), new byte[] { 1 });
            if (name != null)
            {
                Directory.CreateDirectory(Path.Combine(dir, "localizations"));
                File.WriteAllText(Path.Combine(dir, "localizations", "en.strings"), $"Name={name}");
            }
        }
    }
}
