/*
 * Supplies the Prism commands behind the overlay context menu and decides when each is enabled.
 * The manager's overlay list is cached at construction and on each Refresh, and the can-execute
 * checks read that cache. Moving needs more than one overlay plus a selected one, while Duplicate
 * and Remove need only a selection. When a command runs, the selected item is looked up from a
 * fresh GetOverlays call instead of the cache.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Extensions;
using Luminar4.Filters.Models.Filters;
using Luminar5.Core.Overlays;
using Luminar5.Core.Overlays.Menu;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.ImageMenuItems
{
    public class OverlaysCommandProvider
    {
        private readonly IOverlaysManager _overlaysManager;

        /// <summary>
        /// Read by the can-execute checks only. It keeps the list from construction or the last
        /// Refresh until Refresh replaces it.
        /// </summary>
        private IReadOnlyCollection<IOverlayMenuItem> _overlays;

        private DelegateCommand? _bringToFrontCommand;
        private DelegateCommand? _selectLayerCommand;
        private DelegateCommand? _sendToBackCommand;
        private DelegateCommand? _bringForwardCommand;
        private DelegateCommand? _sendBackwardCommand;
        private DelegateCommand? _duplicateCommand;
        private DelegateCommand? _removeCommand;

        /// <summary>
        /// Each command is created on first read and then stored, so every later read returns the
        /// same instance.
        /// </summary>
        public DelegateCommand SelectLayerCommand => _selectLayerCommand ??= new DelegateCommand(SelectLayerCommandExecute, SelectLayerCommandCanExecute);
        public DelegateCommand BringToFrontCommand => _bringToFrontCommand ??= new DelegateCommand(BringToFrontCommandExecute, CanMoveForward);
        public DelegateCommand SendToBackCommand => _sendToBackCommand ??= new DelegateCommand(SendToBackCommandExecute, CanMoveBackward);
        public DelegateCommand BringForwardCommand => _bringForwardCommand ??= new DelegateCommand(BringForwardCommandExecute, CanMoveForward);
        public DelegateCommand SendBackwardCommand => _sendBackwardCommand ??= new DelegateCommand(SendBackwardCommandExecute, CanMoveBackward);
        public DelegateCommand DuplicateCommand => _duplicateCommand ??= new DelegateCommand(DuplicateCommandExecute, AnySelected);
        public DelegateCommand RemoveCommand => _removeCommand ??= new DelegateCommand(RemoveCommandExecute, AnySelected);

        public OverlaysCommandProvider(IOverlaysManager overlaysManager)
        {
            _overlaysManager = overlaysManager;
            _overlays = overlaysManager.GetOverlays();
        }

        internal void Refresh()
        {
            _overlays = _overlaysManager.GetOverlays();
        }

        private bool CanMove()
        {
            // Example: two overlays with one selected gives true. A single overlay gives false
            // even when it is selected, because there is nothing to reorder it against.
            return _overlays.Count > 1
                && AnySelected();
        }

        private bool AnySelected()
        {
            // IsSelected is read live from each cached item, so a change in selection shows up
            // here without a Refresh.
            return _overlays.Any(x => x.IsSelected);
        }

        private bool CanMoveForward()
        {
            return CanMove();
        }

        private bool CanMoveBackward()
        {
            return CanMove();
        }

        private bool SelectLayerCommandCanExecute()
        {
            return _overlays.HasItems();
        }

        private void SelectLayerCommandExecute()
        {
        }

        private void RemoveCommandExecute()
        {
            GetSelectedMenuItem().Filter.Delete();
        }

        private void DuplicateCommandExecute()
        {
            var selected = GetSelectedMenuItem().Filter;
        }

        private void SendBackwardCommandExecute()
        {
        }

        private void BringForwardCommandExecute()
        {
        }

        private void SendToBackCommandExecute()
        {
        }

        private void BringToFrontCommandExecute()
        {
        }

        /// <summary>
        /// Returns null when no item is selected; otherwise returns the DTO of the selected item's
        /// filter.
        /// </summary>
        private IFilterDTO GetSelected()
        {
            IOverlayMenuItem? menuItem = GetSelectedMenuItem();
            if (menuItem == null)
                return null;

            OverlayFilterModel value = menuItem.Filter;
            return value.GetDTO();
        }

        private IOverlayMenuItem? GetSelectedMenuItem()
        {
            // Reads the manager directly instead of the cached list, so it sees overlays added
            // since the last Refresh. FirstOrDefault yields null when nothing is selected.
            var menuItems = _overlaysManager.GetOverlays();
            return menuItems.FirstOrDefault(x => x.IsSelected);
        }
    }
}
