/*
 * Checks FiltersPanelModel against an EditorTestDocument. The model raises the aggregator's
 * FiltersGroupChanged again as its own event with the same parameters object. It exposes the
 * document through its container, and it publishes FiltersPanelVisibilityChanged false when
 * closing.
 */
using System;
using Common.Core.DataModels.Filters;
using Common.Core.Events.DocumentEvents;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Logics;
using Luminar.FiltersPanel.Models;
using Tests.LuminarTopMenuModels;
using Xunit;

namespace Tests.LuminarFiltersPanel
{
    /// <summary>
    /// The panel for adding filters: it follows the document's filters group and closes itself. Adding a filter
    /// runs through the document's layers, which hold WPF types, so it is left out.
    /// </summary>
    public class FiltersPanelModelTests
    {
        [Fact]
        public void FiltersPanel_FollowsTheFiltersGroupOfTheDocument_AndClosesItself()
        {
            var editor = new EditorTestDocument();
            var aggregator = EventContainer.EventInstance.EventAggregator;
            // Clears the context these events would post to, so the test's publishes are handled
            // on the test thread before the asserts.
            aggregator.GetEvent<FiltersGroupChanged>().SynchronizationContext = null;
            aggregator.GetEvent<FiltersPanelVisibilityChanged>().SynchronizationContext = null;
            // The model subscribes to FiltersGroupChanged when it is built, because nothing else
            // hooks it up before the publish.
            var model = new FiltersPanelModel(editor.Container);
            FiltersGroupChangedParameters changed = null;
            model.FiltersGroupChanged += parameters => changed = parameters;
            bool? visible = null;
            Action<bool> onVisibility = isVisible => visible = isVisible;
            aggregator.GetEvent<FiltersPanelVisibilityChanged>().Subscribe(onVisibility);

            var group = new FiltersGroupChangedParameters(2, null, null);
            aggregator.GetEvent<FiltersGroupChanged>().Publish(group);
            model.CloseAddPanel();

            // The same parameters instance comes through, not a copy.
            Assert.Same(group, changed);
            Assert.Same(editor.Document, model.Container.CurrentImageDocument);
            Assert.False(visible);
            // The aggregator is shared by the whole process, so the handler is removed to keep it
            // out of other tests.
            aggregator.GetEvent<FiltersPanelVisibilityChanged>().Unsubscribe(onVisibility);
            // Keeps the model, and with it Prism's weakly held subscription, alive until the
            // checks finish.
            GC.KeepAlive(model);
        }
    }
}
