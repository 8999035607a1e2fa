using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Infrastructure.Events.EventArgs;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using Prism.Events;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// The lights of the studio light tool: a tab for each light that is on, one of them chosen.
    /// Switching a light on or off shows or hides its tab and is told through LightChanged.
    /// </summary>
    public class LightTabViewModel : BaseFilterItem
    {
        private LightViewModel _selectedTab;

        public LightTabViewModel(FilterModel filterModel, List<LightViewModel> lights, IEventAggregator eventAggregator)
        {
            AllLights = lights;
            for (var i = 0; i < lights.Count; i++)
            {
                var light = lights[i];
                light.Index = i;
                if (light.EnableButton != null)
                {
                    light.EnableButton.ValueChanged += _ => OnLightSwitched(light);
                }
            }

            InitializeTabs();
        }

        public event EventHandler<LightSpotChangedEventArgs> LightChanged;

        public IReadOnlyList<LightViewModel> AllLights { get; }

        public ObservableCollection<LightViewModel> Tabs { get; } = new ObservableCollection<LightViewModel>();

        public LightViewModel SelectedTab
        {
            get => _selectedTab;
            set
            {
                if (_selectedTab != null)
                {
                    _selectedTab.IsSelected = false;
                }

                SetProperty(ref _selectedTab, value);
                if (_selectedTab != null)
                {
                    _selectedTab.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Shows a tab for each light that is on; the chosen one stays chosen while it is on, else
        /// the first is.
        /// </summary>
        public void InitializeTabs()
        {
            Tabs.Clear();
            foreach (var light in AllLights.Where(x => x.IsLightVisible))
            {
                Tabs.Add(light);
            }

            SelectedTab = Tabs.Contains(SelectedTab) ? SelectedTab : Tabs.FirstOrDefault();
        }

        private void OnLightSwitched(LightViewModel light)
        {
            InitializeTabs();
            if (light.IsLightVisible)
            {
                SelectedTab = light;
            }

            LightChanged?.Invoke(this, new LightSpotChangedEventArgs(light.Index, light.IsLightVisible));
        }
    }
}
