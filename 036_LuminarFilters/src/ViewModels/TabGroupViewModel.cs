/*
 * Holds a set of tabs, with the selected index and a visibility flag as notifying properties.
 * Running the tab-changed command raises TabChanged with SelectedTabIndex as it stands at that
 * moment, so the raised index is whatever the binding last wrote.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels
{
    public class TabGroupViewModel : BaseFilterItem
    {
        #region Fields

        private int _selectedTabIndex;

        /// <summary>
        /// Tab groups start shown.
        /// </summary>
        private bool _isShowed = true;

        private DelegateCommand _tabChangedCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Raised only from TabChangedCommand, carrying the selected index.
        /// </summary>
        public event Action<int> TabChanged;

        public ObservableCollection<TabViewModel> Tabs { get; }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => SetProperty(ref _selectedTabIndex, value);
        }

        public bool IsShowed
        {
            get => _isShowed;
            set => SetProperty(ref _isShowed, value);
        }

        #endregion

        #region Constructors

        public TabGroupViewModel(List<TabViewModel> tabs)
        {
            // The passed list is copied, so later changes to it do not reach Tabs.
            Tabs = new ObservableCollection<TabViewModel>(tabs);
        }

        #endregion

        #region Methods

        #region IBaseFilterItemViewModel Members

        /// <summary>
        /// Visibility requests from the filter list are stored in IsShowed for the view to bind to.
        /// </summary>
        public override void SetIsVisible(bool isVisible)
        {
            IsShowed = isVisible;
        }

        public DelegateCommand TabChangedCommand => _tabChangedCommand ?? (_tabChangedCommand = new DelegateCommand(TabChangedCommandExecute));

        private void TabChangedCommandExecute() => TabChanged?.Invoke(SelectedTabIndex);


        #endregion

        #endregion
    }
}
