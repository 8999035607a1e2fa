using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Moq;
using Unity;
using Xunit;

namespace Tests.CommonCore
{
    /// <summary>
    /// The mask actions as the injection model registers them: the container builds the manager over
    /// the open image, whose current edit's mask the actions go to.
    /// </summary>
    public class MaskManagerTests
    {
        [Fact]
        public void ContainerBuildsTheManagerAndActionsReachTheOpenImage()
        {
            var composer = new Mock<IImageComposer>();
            var storage = new Mock<IImageComposerStorage>();
            var manager = new UnityContainer()
                .RegisterInstance(storage.Object)
                .RegisterSingleton<IMaskManager, MaskManager>()
                .Resolve<IMaskManager>();

            Assert.False(manager.CanExecuteMaskActions());
            manager.InvertMask();

            storage.Setup(s => s.CurrentImageComposer).Returns(composer.Object);
            composer.Setup(c => c.CurrentLayer).Returns(Mock.Of<ILayerModel>(l => l.GetCurrentEditHasMask()));
            manager.InvertMask();
            manager.SetShowMask(true);

            Assert.True(manager.CanExecuteMaskActions());
            composer.Verify(c => c.InvertMask(), Times.Once);
            composer.Verify(c => c.SetShowMask(true), Times.Once);
        }
    }
}
