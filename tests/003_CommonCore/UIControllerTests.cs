/*
 * Checks that UIController's Raise methods and history-step calls publish on the shared
 * aggregator, and that the history tab model and the history service react to them. Collect
 * subscribes a list with the synchronization context cleared and publisher-thread delivery, so
 * every Publish calls its handlers inline and the assertions can follow the triggering call
 * directly. The first test builds a preview document, a history manager and service, and the tab;
 * it then adds steps, undoes one and brackets a step change with start and stop calls. The second
 * test raises each change once and checks the payload each subscriber receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Controllers;
using Common.Core.DataModels;
using Common.Core.DataModels.Filters;
using Common.Core.DataModels.History;
using Common.Core.DataModels.Parameters;
using Common.Core.Events.DocumentEvents;
using Common.Core.Events.HistoryEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Models.Document;
using Common.Core.Models.History;
using Common.Core.Models.Image;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Common.UI.Controls.History.Models;
using MiplWrapper;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.CommonCore
{
    /// <summary>
    /// The editor core's controller as the program registers it: each change it is told of reaches the
    /// panels that subscribe to it on the program's aggregator. The render manager beside it is not run here:
    /// the image state it owns is built on WPF types.
    /// </summary>
    public class UIControllerTests
    {
        /// <summary>
        /// A static shared instance, so subscribers left by other tests on the same events are
        /// still attached.
        /// </summary>
        private readonly IEventAggregator _aggregator = EventContainer.EventInstance.EventAggregator;
        private readonly UIController _controller = new UIController();

        private List<T> Collect<TEvent, T>() where TEvent : PubSubEvent<T>, new()
        {
            var seen = new List<T>();
            var pubSubEvent = _aggregator.GetEvent<TEvent>();
            // A null context together with PublisherThread makes Publish run the handler on the
            // calling thread before it returns.
            pubSubEvent.SynchronizationContext = null;
            // The last argument makes the subscription a weak reference; it stays live while the
            // test holds the returned list, which is the delegate's target.
            pubSubEvent.Subscribe(seen.Add, ThreadOption.PublisherThread, false);
            return seen;
        }

        /// <summary>
        /// Completes every state load with NoError without reading anything, so Undo needs no step
        /// files.
        /// </summary>
        private sealed class RecordingLoader : IHistoryStateLoader
        {
            public Task<IDeserializeHistoryStepResult> LoadStateAsync<T>(T document, IDeserializeSpecific<T> deserializeSpecific,
                IUIController uiController, IRenderManager renderManager, ILayersManager layersManager,
                IBrushService brushService, string pathToStep, CancellationToken cancellationToken)
                where T : IImageDocument
            {
                // Completes synchronously, so awaiting Undo does not wait on any I/O.
                return Task.FromResult<IDeserializeHistoryStepResult>(new DeserializeHistoryStepResult(DocumentErrorsEnum.NoError, string.Empty));
            }
        }

        [Fact]
        public async Task TheHistoryTab_ListsTheDocumentsSteps_AndFollowsUndo_ButHoldsStillWhileAStepIsRestored()
        {
            CoreTestEnvironment.Ensure();
            // The three history events are cleared as well, so the tab's handlers for them run on
            // the test thread.
            _aggregator.GetEvent<StepsChanged>().SynchronizationContext = null;
            _aggregator.GetEvent<CurrentStepChanged>().SynchronizationContext = null;
            _aggregator.GetEvent<StepChanging>().SynchronizationContext = null;
            var userChangedStep = Collect<UserChangedStep, bool>();
            // 2x2 pixels at four bytes each is 16 bytes.
            var document = new PreviewImageDocument(new MiplImage(new MiplImageData(2, 2, new byte[16])), Mock.Of<IProcessingManager>(),
                new CacheManager(CoreTestEnvironment.Paths), new ImageStorage(), CancellationToken.None);
            var manager = new HistoryManager(_controller, new RecordingLoader());
            var history = new HistoryService(manager, document, null, null, Mock.Of<IBrushService>(), null);
            var tab = new HistoryStepsModel(_aggregator);
            IEnumerable<IHistoryStepInfo> shown = null;
            string current = null;
            var resets = 0;
            // Each handler keeps only the latest list or id it was sent.
            tab.HistoryStepsListChanged += steps => shown = steps;
            tab.HistoryCurrentStepChanged += id => current = id;
            tab.ResetHistoryCanExecuteAction = () => resets++;

            history.CreateFirstStep();
            history.AddStep("Rotate Right", CancellationToken.None);
            history.AddStep("Rename", CancellationToken.None);

            // The tab lists steps newest first, while manager.Steps keeps them in creation order,
            // so Steps[2] is "Rename".
            Assert.Equal(new[] { "Rename", "Rotate Right", "Original Image" }, shown.Select(step => step.Name));
            Assert.Equal(manager.Steps[2].Guid, current);
            // Adding steps publishes no UserChangedStep; the undo below publishes it once, with
            // true.
            Assert.Empty(userChangedStep);

            await history.Undo(document, null, CancellationToken.None);

            Assert.Equal(manager.Steps[1].Guid, current);
            Assert.Equal(new[] { true }, userChangedStep);

            // While a step is being restored, the tab refuses undo and redo; stopping the change
            // allows them again.
            _controller.StartHistoryStepChange();
            Assert.False(tab.CanExecuteUndoRedoHistory());
            _controller.StopHistoryStepChange();
            Assert.True(tab.CanExecuteUndoRedoHistory());
            // Over the whole test, the tab's reset of its can-execute state was requested twice.
            Assert.Equal(2, resets);
        }

        [Fact]
        public void EachChange_ReachesItsSubscribers_WithWhatChanged()
        {
            var editing = Collect<EditingEnabledChanged, bool>();
            var loadStates = Collect<ImageLoadStateChanged, ImageLoadState>();
            var added = Collect<LayerAdded, LayerAddedParameters>();
            var names = Collect<LayerNameChanged, LayerNameChangedParameters>();
            var removed = Collect<FilterRemoved, FilterRemovedParameters>();
            var updated = Collect<FilterUpdated, FilterUpdatedParameters>();
            var effects = Collect<EffectUpdated, EffectUpdatedParameters>();
            var groups = Collect<FiltersGroupChanged, FiltersGroupChangedParameters>();
            var progress = Collect<ShowProgress, ProgressInfo>();
            var masks = 0;
            // MaskChanged carries no payload, so a counter stands in for Collect.
            Action onMask = () => masks++;
            _aggregator.GetEvent<MaskChanged>().SynchronizationContext = null;
            _aggregator.GetEvent<MaskChanged>().Subscribe(onMask, ThreadOption.PublisherThread, false);
            var effect = Mock.Of<IEffectDTO>();
            var loaded = new ImageLoadState();

            _controller.RaiseEditingEnabledChanged(false);
            _controller.RaiseImageLoadStateChanged(loaded);
            // Passing a null layer with id 3 still publishes, and 3 arrives as AfterLayerID.
            _controller.RaiseLayerAdded(null, 3);
            _controller.RaiseLayerNameChanged(4, "Sky");
            _controller.RaiseFilterRemoved(4, 9);
            _controller.RaiseFilterUpdated(5, null);
            _controller.RaiseEffectUpdated(4, 9, effect);
            _controller.RaiseFiltersGroupChanged(4, null);
            // Only the message is passed, yet the progress that arrives has BlockUI set.
            _controller.RaiseShowProgress("Please wait");
            // Publishes MaskChanged, counted by onMask.
            _controller.RaiseFilterMaskChanged();

            Assert.Equal(new[] { false }, editing);
            Assert.Same(loaded, loadStates.Single());
            Assert.Equal(3u, added.Single().AfterLayerID);
            Assert.Equal((4u, "Sky"), (names.Single().LayerId, names.Single().Name));
            Assert.Equal((4u, 9u), (removed.Single().LayerID, removed.Single().FilterID));
            Assert.Equal(5u, updated.Single().LayerID);
            Assert.Equal((4u, 9u), (effects.Single().LayerID, effects.Single().FilterID));
            Assert.Same(effect, effects.Single().Effect);
            Assert.Null(groups.Single().ScrollToFilter);
            Assert.Equal("Please wait", progress.Single().Message);
            Assert.True(progress.Single().BlockUI);
            Assert.Equal(1, masks);
        }
    }
}
