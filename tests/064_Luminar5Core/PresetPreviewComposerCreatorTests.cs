using System.Threading;
using System.Threading.Tasks;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.PresetsList.Models.Interfaces;
using Luminar5.Core.ImageProcessing;
using Luminar5.Core.Templates.Models;
using Moq;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// Preset previews made against the open image's composer: a batch cancelled before it starts
    /// leaves the generator's count of running previews as it was, and a preview asked for while
    /// the image opens is made once the composer is there, even when its init came before the wait.
    /// </summary>
    public class PresetPreviewComposerCreatorTests
    {
        private readonly Mock<IPresetPreviewGenerator> _generator = new();
        private readonly Mock<IImageComposer> _composer = new();
        private readonly Mock<IImageComposerStorage> _storage = new();
        private readonly PresetPreviewComposerCreator _creator;

        public PresetPreviewComposerCreatorTests()
        {
            _composer.SetupGet(c => c.ImageGuid).Returns("guid");
            _composer.SetupGet(c => c.PresetPreviewGenerator).Returns(_generator.Object);
            _creator = new PresetPreviewComposerCreator(Mock.Of<IComposerFactory>(), _storage.Object, null);
        }

        [Fact]
        public void ABatchCancelledBeforeItStarts_NeitherStartsNorFinishesAGeneration()
        {
            _storage.SetupGet(s => s.CurrentImageComposer).Returns(_composer.Object);
            var finished = 0;
            _generator.Setup(g => g.GenerationFinished()).Callback(() => Interlocked.Increment(ref finished));

            _creator.GeneratePreviews(new[] { Mock.Of<INewTemplateModel>() }, null, new CancellationToken(true));

            SpinWait.SpinUntil(() => Volatile.Read(ref finished) > 0, 1000);
            _generator.Verify(g => g.GenerationStarted(), Times.Never);
            Assert.Equal(0, finished);
        }

        [Fact]
        public async Task APreviewAskedForWhileTheImageOpens_IsMadeWhenTheComposerInitBeforeTheWait()
        {
            // The composer is not there at the first look, and its init is over before the wait
            // listens for it.
            var reads = 0;
            _storage.SetupGet(s => s.CurrentImageComposer).Returns(() => reads++ == 0 ? null : _composer.Object);
            var preset = new Mock<INewPresetItemModel>();
            var generated = 0;

            var preview = _creator.GeneratePreviewAsync("guid", preset.Object, new PresetSettings("p", "d", 1), () => generated++,
                CancellationToken.None);

            Assert.Same(preview, await Task.WhenAny(preview, Task.Delay(2000)));
            preset.Verify(p => p.GeneratePreview(_generator.Object, It.IsAny<PresetSettings>(), It.IsAny<CancellationToken>(), true), Times.Once);
            Assert.Equal(1, generated);
        }
    }
}
