/*
 * Builds a real document with a real history manager and history service, and registers the
 * editor's command mediators in the program's container. A loader that only records the step paths
 * takes the place of restoring step files. The tab gets nothing but the aggregator and a name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Containers;
using Common.Core.Controllers;
using Common.Core.DataModels.History;
using Common.Core.Events.HistoryEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Core.Models.Image;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Luminar.Core.Containers;
using Luminar.Core.Documents;
using Luminar.Core.Logics;
using Luminar.Core.Storages;
using Luminar.RightPanel.ViewModels.Tabs;
using MiplWrapper;
using Moq;
using Tests.CommonCore;
using Unity;
using Xunit;

namespace Tests.LuminarRightPanel
{
    /// <summary>
    /// The history tab over the editor's own command mediators and the current document's history: a step
    /// chosen in the tab brings the document back to it.
    /// </summary>
    public class HistoryStepsTabTests
    {
        /// <summary>
        /// Every constructor argument is null; only LuminarStorage is set, so that a current
        /// document can be placed in it.
        /// </summary>
        private sealed class Container : LuminarContainer
        {
            public Container() : base(null, null, null, null, null, null, null)
            {
                LuminarStorage = new LuminarStorage();
            }
        }

        /// <summary>
        /// Keeps each requested step path in order and always reports NoError with an empty
        /// message, so every restore succeeds.
        /// </summary>
        private sealed class RecordingLoader : IHistoryStateLoader
        {
            public List<string> Loaded { get; } = new List<string>();

            public Task<IDeserializeHistoryStepResult> LoadStateAsync<T>(T document, IDeserializeSpecific<T> deserializeSpecific,
                IUIController uiController, IRenderManager renderManager, ILayersManager layersManager,
                IBrushService brushService, string pathToStep, CancellationToken cancellationToken)
                where T : IImageDocument
            {
                Loaded.Add(pathToStep);
                return Task.FromResult<IDeserializeHistoryStepResult>(new DeserializeHistoryStepResult(DocumentErrorsEnum.NoError, string.Empty));
            }
        }

        [Fact]
        public void AStepChosenInTheTab_BringsTheDocumentBackToIt_AndTheCurrentStepIsNotAskedForAgain()
        {
            // Runs before CoreTestEnvironment.Paths is read for the cache manager.
            CoreTestEnvironment.Ensure();
            var aggregator = EventContainer.EventInstance.EventAggregator;
            // The context is cleared on the three history events before the tab is created, in the
            // same way as for the navigation event in the shared editor document.
            aggregator.GetEvent<StepsChanged>().SynchronizationContext = null;
            aggregator.GetEvent<CurrentStepChanged>().SynchronizationContext = null;
            aggregator.GetEvent<StepChanging>().SynchronizationContext = null;
            var container = new Container();
            // Registered in the program's container before the tab is created, with the editor
            // container whose storage will hold the document.
            IOContainer.Instance.RegisterInstance<ICommonCommandMediatorContainer>(new LuminarCommandMediatorContainer(container));
            var document = new LuminarImageDocument("document", Mock.Of<IProcessingManager>(), new ImageStorage())
            {
                CacheManager = new CacheManager(CoreTestEnvironment.Paths)
            };
            var loader = new RecordingLoader();
            var manager = new HistoryManager(new UIController(), loader);
            // The service is set after the cache manager, and the document becomes current only
            // once both of them are set.
            document.HistoryService = new HistoryService(manager, document, null, null, null, null);
            container.LuminarStorage.SetCurrentImageDocument(document);
            var tab = new HistoryStepsTabViewModel(aggregator, "History");

            // Three steps with the ids step0 to step2, where the last flag is true only for step0.
            // Index 2 makes Rename the current step, which is why the tab selects step2.
            document.HistoryService.CreateHistory(new[] { "Original Image", "Rotate Right", "Rename" }
                .Select((name, i) => new HistoryStepInfo("step" + i, name, null, null, null, ImageOrientationEnum.None, "step" + i, i == 0))
                .ToList(), 2);
            Assert.Equal("step2", tab.SelectedHistoryStep.Guid);
            // Reset can run while the current step is not the first one.
            Assert.True(tab.ResetHistoryCommand.CanExecute());

            tab.SelectedHistoryStep = tab.HistoryStepsList.Single(step => step.Name == "Original Image");
            // Executing with the original step selected loads that step once through the loader
            // and moves CurrentStepIndex to 0.
            tab.HistoryStepCommand.Execute();

            Assert.Equal(0, manager.CurrentStepIndex);
            Assert.Single(loader.Loaded);
            // At the first step, Reset has nothing left to go back to.
            Assert.False(tab.ResetHistoryCommand.CanExecute());
            // Executing again with the same step selected must not load it a second time, so the
            // loader's list still has one entry.
            tab.HistoryStepCommand.Execute();
            Assert.Single(loader.Loaded);
        }
    }
}
