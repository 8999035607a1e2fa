/*
 * Backs the Filters menu: each of the four actions publishes a parameterless aggregator event, and
 * one flag computed on navigation decides whether they may run. Navigation events and filter-group
 * changes both arrive on the UI thread, and both invoke all four callbacks so the view re-queries.
 * Create-preset and reset-all additionally require that the current layer of the container's
 * current document has at least one filter whose IsHidden is false. Collapse and expand need only
 * the flag.
 */
using System;
using System.Linq;
using Common.Core.DataModels.Filters;
using Common.Core.Events.DocumentEvents;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Luminar.Core.Containers;
using Prism.Events;

namespace Luminar.TopMenu.Models
{
    public class FiltersMenuModel
    {
        protected readonly IEventAggregator _eventAggregator;
        protected readonly LuminarContainer _container;
        /// <summary>
        /// The flag stays false until the first navigation event arrives.
        /// </summary>
        private Boolean _isCanExecuteFiltersCommand;

        public Action CanExecuteResetAllCommand;
        public Action CanExecuteCollapseAllCommand;
        public Action CanExecuteExpandAllCommand;
        public Action CanExecuteCreatePresetCommand;

        public FiltersMenuModel(LuminarContainer container)
        {
            _eventAggregator = EventInstance.EventAggregator;
            _container = container;
            Init();
        }

        private void Init()
        {
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FiltersGroupChanged>().Subscribe(OnFiltersGroupChanged, ThreadOption.UIThread);
        }

        public void CreatePreset()
        {
            _eventAggregator.GetEvent<CreateNewPreset>().Publish();
        }

        public void CollapseAll()
        {
            _eventAggregator.GetEvent<CollapseAll>().Publish();
        }

        public void ResetAll()
        {
            _eventAggregator.GetEvent<ResetAll>().Publish();
        }

        public void ExpandAll()
        {
            _eventAggregator.GetEvent<ExpandAll>().Publish();
        }

        public Boolean GetCanExecuteFiltersCommand()
        {
            return _isCanExecuteFiltersCommand;
        }

        private void OnNavigationToModuleChanged(NavigationToViewEnum mode)
        {
            _isCanExecuteFiltersCommand = false;
            // The test depends on enum order: any value numerically from Edit1 to Portrait
            // qualifies, so reordering or inserting NavigationToViewEnum members changes the
            // result. Because && binds tighter than ||, the test reads as (the range check) ||
            // Watermarking.
            if (mode >= NavigationToViewEnum.Edit1 && mode <= NavigationToViewEnum.Portrait ||
                mode == NavigationToViewEnum.Watermarking)
            {
                // Even in a qualifying module, the ShowFilters permission can keep the flag false.
                _isCanExecuteFiltersCommand = ApplicationHelper.Instance.IsEnabled(PermissionEnum.ShowFilters);
            }

            RaaiseCanExecuteCommand();
        }

        /// <summary>
        /// The parameters are not used; a group change only re-triggers every availability query.
        /// </summary>
        private void OnFiltersGroupChanged(FiltersGroupChangedParameters parameters)
        {
            RaaiseCanExecuteCommand();
        }

        private void RaaiseCanExecuteCommand()
        {
            CanExecuteCreatePresetCommand?.Invoke();
            CanExecuteCollapseAllCommand?.Invoke();
            CanExecuteResetAllCommand?.Invoke();
            CanExecuteExpandAllCommand?.Invoke();
        }

        public Boolean GetCanCreatePreset()
        {
            if (!_isCanExecuteFiltersCommand) return false;
            // Any over the filter list returns false for an empty list or a list with only hidden
            // filters, so the item is disabled in both cases.
            return _container.CurrentImageDocument.CurrentLayer.FiltersGroup.Filters.Any(x => !x.IsHidden);
        }

        public Boolean GetCanCollapseAll()
        {
            return _isCanExecuteFiltersCommand;
        }

        public Boolean GetCanExpandeAll()
        {
            return _isCanExecuteFiltersCommand;
        }

        public Boolean GetCanResetAll()
        {
            if (!_isCanExecuteFiltersCommand) return false;
            return _container.CurrentImageDocument.CurrentLayer.FiltersGroup.Filters.Any(x => !x.IsHidden);
        }
    }
}
