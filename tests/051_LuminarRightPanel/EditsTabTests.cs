/*
 * Drives the edits tab's discard command against mocked storage, history and navigator. The test
 * catches the redo delegate that the tab hands to the history and runs it itself, so it checks
 * what the recorded step does.
 */
using System;
using System.Threading.Tasks;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Models;
using Common.Settings;
using Common.Web.Licensing;
using Luminar.Filters.Interfaces;
using Luminar.RightPanel.ViewModels.Tabs;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.LuminarRightPanel
{
    /// <summary>
    /// The edits tab's discard button: it resets the current layer and finishes its edit as one
    /// history step; without a layer it records nothing. (The undo path checks the views through
    /// the dispatcher, which needs WPF.)
    /// </summary>
    public class EditsTabTests
    {
        /// <summary>
        /// These mocks are new for every test, because xUnit builds a new instance of the class for
        /// each fact; each test sets up only the members it reads.
        /// </summary>
        private readonly Mock<IImageComposerStorage> _storage = new();
        private readonly Mock<IImageOperationManager> _history = new();
        private readonly Mock<IHistoryNavigator> _navigator = new();

        // The dispatcher and histogram manager are not used on this path (their types need WPF).
        private EditsTabViewModel Tab() => new EditsTabViewModel("Edits", new EventAggregator(), Mock.Of<IFiltersFactory>(),
            _storage.Object, Mock.Of<ICommonSettings>(), Mock.Of<IInstrumentCollapser>(), Mock.Of<IToolsFiltersTabStateReporter>(),
            null, Mock.Of<IFiltersAvailabilityProvider>(), Mock.Of<IRightPanelStateReporter>(),
            null, _history.Object, _navigator.Object, Mock.Of<ILicenseChecker>());

        [Fact]
        public async Task DiscardEdits_ResetsTheLayerAndFinishesItsEdit_AsOneUndoableStep()
        {
            var layer = new Mock<ILayerModel>();
            layer.SetupGet(x => x.Id).Returns("layer");
            var composer = new Mock<IImageComposer>();
            composer.SetupGet(x => x.CurrentLayer).Returns(layer.Object);
            _storage.SetupGet(x => x.CurrentImageComposer).Returns(composer.Object);
            // RecordAction receives the redo and undo delegates; only redo is kept, and the
            // verifications below come after it has been awaited.
            Func<Task> redo = null;
            _history.Setup(x => x.RecordAction(It.IsAny<Func<Task>>(), It.IsAny<Func<Task>>()))
                .Callback<Func<Task>, Func<Task>>((r, u) => redo = r);

            // Execute should record the step. If RecordAction were never called, redo would stay
            // null and invoking it on the next line would throw.
            Tab().RemoveEditsCommand.Execute();
            await redo();

            composer.Verify(x => x.ResetLayer(layer.Object), Times.Once);
            composer.Verify(x => x.FinishCurrentEdit("layer"), Times.Once);
            layer.Verify(x => x.RaiseEditsChanged(), Times.Once);
            // No count is given, so SelectLayer only has to be called at least once.
            _navigator.Verify(x => x.SelectLayer("layer"));
        }

        [Fact]
        public void DiscardEdits_WithoutALayer_RecordsNothing()
        {
            // Only the composer is set up; its CurrentLayer is left to Moq's default.
            _storage.SetupGet(x => x.CurrentImageComposer).Returns(Mock.Of<IImageComposer>());

            Tab().RemoveEditsCommand.Execute();

            // Times.Never means the command returns before recording anything, so there is no redo
            // to run.
            _history.Verify(x => x.RecordAction(It.IsAny<Func<Task>>(), It.IsAny<Func<Task>>()), Times.Never);
        }
    }
}
