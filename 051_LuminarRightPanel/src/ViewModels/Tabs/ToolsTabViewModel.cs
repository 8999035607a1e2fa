/*
 * Holds the Tools tab's filter groups and keeps them in step with layer changes and settings.
 * SetCurrentLayer passes the layer to every group. On a current-layer change, the first expanded
 * instrument across all groups is collapsed without waiting, and then the base handling runs. When
 * the default assembly load context unloads, group states are written to common settings:
 * collapsed group names are added and expanded ones removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Loader;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Settings;
using Luminar.RightPanel.ViewModels.TabsContent;
using Prism.Events;
using Luminar.Filters.Tabs;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.ApplicationEnvironment;

namespace Luminar.RightPanel.ViewModels.Tabs
{
    [DebuggerDisplay("Type = {Type}")]
    public class ToolsTabViewModel : BaseEditTabViewModel
    {
        private readonly ICommonSettings _commonSettings;

        /// <summary>
        /// Virtual, so a subclass can supply its own collection.
        /// </summary>
        public virtual SortedObservableCollection<FiltersGroupViewModel> FilterGroups { get; } = new RangeObservableCollection<FiltersGroupViewModel>();

        public ToolsTabViewModel(
            IHistogramManager histogramManager,
            IImageComposerStorage composerStorage,
            IDispatcher dispatcher,
            IRightPanelStateReporter rightPanelStateReporter,
            ICommonSettings commonSettings,
            IToolsFiltersTabStateReporter toolsFiltersTabStateReporter,
            IEventAggregator eventAggregator,
            string name)
            : base(
            composerStorage,
            name,
            dispatcher,
            toolsFiltersTabStateReporter,
            histogramManager,
            rightPanelStateReporter,
            eventAggregator,
            ButtonType.Tools)
        {
            _commonSettings = commonSettings;

            // The default load context raises Unloading as the process shuts down, so group states
            // are saved at exit.
            AssemblyLoadContext.Default.Unloading += OnAssemblyUnloading;

            // The return ends the constructor body; the local function below it is only a
            // declaration used by the subscription above.
            return;

            void OnAssemblyUnloading(AssemblyLoadContext context)
            {
                SaveFiltersGroupsExpandedStates();
            }
        }

        public override void SetCurrentLayer(LayerInfo layerInfo)
        {
            foreach (FiltersGroupViewModel group in FilterGroups)
            {
                group.SetCurrentLayer(layerInfo);
            }
        }

        public void BringIntoViewFirstFiltersGroup() =>
            FilterGroups.FirstOrDefault(x => x.Filters.Count > 0)?.RaiseBringIntoView();

        private IEnumerable<DAM.Infrastructure.ViewModels.Instruments.IInstrument> GetItemsData() =>
            FilterGroups
                .SelectMany(x => x.Filters)
                .Select(x => x.Data);

        protected override void OnCurrentLayerChanged(CurrentLayerChangedEventArgs e)
        {
            // Only the first non-collapsed instrument, in group order and then filter order, is
            // collapsed.
            DAM.Infrastructure.ViewModels.Instruments.IInstrument instrument = GetItemsData().FirstOrDefault(i => !i.IsCollapsed);

            if (instrument != null)
            {
                // The collapse is not awaited, so base handling continues without waiting for it
                // to finish.
                instrument.CollapseAsync().DontAwait();
            }

            base.OnCurrentLayerChanged(e);
        }

        public void SaveFiltersGroupsExpandedStates()
        {
            foreach (FiltersGroupViewModel group in FilterGroups)
            {
                // Settings keep a list of collapsed group names: an expanded group is removed from
                // it and a collapsed one is added.
                if (group.IsExpanded)
                {
                    _commonSettings.DeleteCollapsedFilterGroup(group.TypeName);
                }
                else
                {
                    _commonSettings.AddCollapsedFilterGroup(group.TypeName);
                }
            }
        }
    }
}
