/*
 * Checks LayersModel against the process-wide EventContainer aggregator and an EditorTestDocument.
 * Document and layer events published on the aggregator come out as the model's own events.
 * DeleteAll is published when all filters are deleted, and the merge commands are disabled for a
 * document with no layers. A second test checks that adding a luminosity mask with no document
 * publishes HideProgress once. The test removes its subscriptions at the end, because the
 * aggregator outlives each test.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.DataModels.Parameters;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Luminar.Layers.Models;
using Prism.Events;
using Tests.LuminarTopMenuModels;
using Xunit;

namespace Tests.LuminarLayers
{
    /// <summary>
    /// The layers panel's model over the open document: the document's layer events as the editor core raises
    /// them, the merge commands it hands the editor's menus and the filters commands it sends. The core's layers
    /// are left out: a layer holds WPF types.
    /// </summary>
    public class LayersModelTests
    {
        /// <summary>
        /// Clears the context the event would post to, so its handlers run on the publishing thread
        /// and have finished when Publish returns.
        /// </summary>
        private static void OnPublisherThread<TEvent>() where TEvent : EventBase, new()
        {
            EventContainer.EventInstance.EventAggregator.GetEvent<TEvent>().SynchronizationContext = null;
        }

        [Fact]
        public void LayersPanel_RelaysTheDocumentsLayerEvents_AndSendsTheFiltersCommands()
        {
            var editor = new EditorTestDocument();
            OnPublisherThread<NewDocumentCreated>();
            OnPublisherThread<LayerAdded>();
            OnPublisherThread<LayerMoved>();
            OnPublisherThread<LayerRemoved>();
            OnPublisherThread<DeleteAll>();
            var aggregator = EventContainer.EventInstance.EventAggregator;
            // An empty layer list, so GetLayers is empty and the merge and stamp commands cannot
            // run.
            editor.Document.Layers = new List<ILayer>();
            var model = new LayersModel();
            var seen = new List<string>();
            model.LayersUpdated += () => seen.Add("updated");
            // The published parameters carry a null layer, so only the id it is added after is
            // recorded.
            model.LayerAdded += (layer, afterID) => seen.Add("added after " + afterID);
            model.LayerMoved += (movedID, overID) => seen.Add($"moved {movedID} over {overID}");
            model.LayerRemoved += id => seen.Add("removed " + id);
            Action onDeleteAll = () => seen.Add("delete all in " + NavigationManager.Instance.GetCurrentModule());
            aggregator.GetEvent<DeleteAll>().Subscribe(onDeleteAll);

            // NewDocumentCreated comes out as LayersUpdated, and the order in seen shows each
            // event is relayed synchronously in publish order.
            aggregator.GetEvent<NewDocumentCreated>().Publish(editor.Document);
            aggregator.GetEvent<LayerAdded>().Publish(new LayerAddedParameters(null, 2));
            aggregator.GetEvent<LayerMoved>().Publish(new LayerMovedParameters(4, 1));
            // LayerRemoved carries the layer id as a uint.
            aggregator.GetEvent<LayerRemoved>().Publish(4u);
            // The handler below records the module at the time of the call, and Edit1 reports
            // itself as "Correct".
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Edit1);
            model.DeleteAllFilters();

            Assert.Equal(new[] { "updated", "added after 2", "moved 4 over 1", "removed 4", "delete all in Correct" }, seen);
            Assert.Empty(model.GetLayers());
            // The merge commands live on a process-wide mediator rather than on the model.
            var layersCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().LayersCommands;
            Assert.False(layersCommands.MergeAll.CanExecute());
            Assert.False(layersCommands.MergeVisible.CanExecute());
            Assert.False(layersCommands.AddStamped.CanExecute());
            aggregator.GetEvent<DeleteAll>().Unsubscribe(onDeleteAll);
            // Keeps the model, whose aggregator subscriptions may be held weakly, alive until the
            // asserts are done.
            GC.KeepAlive(model);
        }

        [Fact]
        public async Task LuminosityMask_WithNoDocument_HidesTheProgressItShowed()
        {
            // Sets up the editor environment, after which the mask is requested with no document
            // available.
            _ = new EditorTestDocument();
            var hideProgress = EventContainer.EventInstance.EventAggregator.GetEvent<HideProgress>();
            var hidden = 0;
            Action onHide = () => hidden++;
            hideProgress.Subscribe(onHide);
            var model = new LayersModel();

            // With no document, the call returns after hiding the progress it showed.
            await model.AddLuminosityMaskToLayerAsync(1);

            // Exactly one HideProgress is published, matching the single progress shown.
            Assert.Equal(1, hidden);
            hideProgress.Unsubscribe(onHide);
        }
    }
}
