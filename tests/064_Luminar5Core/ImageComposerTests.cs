using System;
using System.IO;
using System.Linq;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Extensions;
using Luminar5.Core.Layers;
using Moq;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// An image opened by the composer that the start's container makes (RegisterMipl, over the
    /// stand-in engine), its layer as the image composer wraps it: a tool's value set and kept, and
    /// the edit collection stored, reset and brought back. The image composer itself subscribes
    /// to WPF events when it is made, so it is followed through the code instead.
    /// </summary>
    public class ImageComposerTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("composer-tests").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void AnOpenedImageKeepsAToolValueInItsLayerAndAStoredEditCollectionComesBack()
        {
            var image = Path.Combine(_root, "photo.png");
            CatalogueFixture.WritePng(image, 5, 4);
            var factory = new UnityContainer().RegisterMipl().Resolve<IComposerFactory>();
            var composer = factory.CreateComposer(image, _root, new StateSettings(_root, ""), "", Array.Empty<string>(), false, "guid");

            var layer = new LayerModel(Assert.Single(composer.GetLayersInfo()), Mock.Of<IProcessingStatusReporter>());
            Assert.True(layer.IsBaseLayer);
            Assert.Equal(new IntSize(5, 4), layer.GetSize());
            Assert.False(layer.IsDiscardedEdits());

            layer.CreateEdit(new ToolDescription(new[] { "Exposure" }, "Light"));
            layer.SetEffectParameter("Exposure", "Amount", 0.5f, null);
            float Amount() => layer.GetParametersForCurrentEdit()["Exposure"].Single(p => p.GetName() == "Amount").GetValue();
            Assert.Equal(0.5f, Amount());
            Assert.False(Assert.Single(layer.GetEdits()).IsReseted);

            var stored = layer.StoreEditCollection();
            layer.ResetEditCollection();
            Assert.Empty(layer.GetEdits());
            layer.RestoreEditCollection(stored);
            Assert.Equal(0.5f, Amount());
        }
    }
}
