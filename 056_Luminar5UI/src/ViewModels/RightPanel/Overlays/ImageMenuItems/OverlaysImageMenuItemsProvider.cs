/*
 * Builds the image context menu for overlays. The menu has a Select Layer entry whose children
 * list every overlay, then Duplicate, four z-order entries and Remove, split into groups by
 * separators. Every entry except the overlay children is bound to a command from one
 * OverlaysCommandProvider owned by this class. Hovering over an overlay child highlights its
 * texture. Choosing one selects it, updates its check mark and refreshes the command provider's
 * cached list.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces.Textures;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Localizer.Helpers;
using Common.UI.DataModels;
using Common.UI.DataModels.Abstract;
using Common.Infrastructure.MenuItems;
using Luminar5.Core.Overlays;
using Luminar5.Core.Overlays.Menu;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.ImageMenuItems
{
    internal class OverlaysImageMenuItemsProvider : IOverlaysImageMenuItemsProvider
    {
        private readonly Common.Core.Interfaces.Texture.IMoveTextureModel _moveTextureModel;
        private readonly OverlaysCommandProvider _overlaysCommandProvider;
        private readonly Common.Infrastructure.ApplicationEnvironment.IDispatcher _dispatcher;
        private readonly IOverlaysManager _overlaysManager;
        /// <summary>
        /// Created once and reused; on each GetOverlaysMenuItems call only its Children are
        /// replaced.
        /// </summary>
        private readonly SelectableMenuItem _selectLayerMenuItem;

        public OverlaysImageMenuItemsProvider(IOverlaysManager overlaysManager, Common.Infrastructure.ApplicationEnvironment.IDispatcher dispatcher, Common.Core.Interfaces.Texture.IMoveTextureModel moveTextureModel)
        {
            _overlaysManager = overlaysManager;
            _dispatcher = dispatcher;

            _overlaysCommandProvider = new OverlaysCommandProvider(_overlaysManager);
            _moveTextureModel = moveTextureModel;

            _selectLayerMenuItem = new SelectableMenuItem(TranslatorExtension.Translate("Select Layer"), _overlaysCommandProvider.SelectLayerCommand);
        }

        public IReadOnlyCollection<ICommonMenuItem> GetOverlaysMenuItems(ITextureFrame movingFrameModel)
        {
            // The children are rebuilt from the manager on every call, and the remaining entries
            // are new objects each time.
            _selectLayerMenuItem.Children = GetOverlaysList().ToList();

            return new ICommonMenuItem[]
            {
                _selectLayerMenuItem,
                new SelectableMenuItem(TranslatorExtension.Translate("Duplicate"), _overlaysCommandProvider.DuplicateCommand),

                new MenuSeparator(),

                new SelectableMenuItem(TranslatorExtension.Translate("Bring to Front"), _overlaysCommandProvider.BringToFrontCommand),
                new SelectableMenuItem(TranslatorExtension.Translate("Send to Back"), _overlaysCommandProvider.SendToBackCommand),
                new SelectableMenuItem(TranslatorExtension.Translate("Bring Forward"), _overlaysCommandProvider.BringForwardCommand),
                new SelectableMenuItem(TranslatorExtension.Translate("Send Backward"), _overlaysCommandProvider.SendBackwardCommand),

                new MenuSeparator(),

                new SelectableMenuItem(TranslatorExtension.Translate("Remove"), _overlaysCommandProvider.RemoveCommand),
            };
        }

        private System.Collections.ObjectModel.ObservableCollection<ICommonMenuItem> GetOverlaysList()
        {
            // Reverse puts the last overlay returned by the manager at the top of the submenu; for
            // example, overlays [A, B, C] are shown as C, B, A.
            IEnumerable<ICommonMenuItem> items = _overlaysManager
                .GetOverlays()
                .Select(CreateOverlayMenuItem)
                .Reverse();

            return items.ToObservableCollection();
        }

        private ICommonMenuItem CreateOverlayMenuItem(IOverlayMenuItem menuItem)
        {
            var layerMenuItem = new SelectableMenuItem<IOverlayMenuItem>(menuItem, menuItem.Name, OnSelectOverlay, OnMouseEnter, OnMouseLeave);
            // The entry starts checked when its overlay is already selected.
            layerMenuItem.IsChecked = menuItem.IsSelected;
            return layerMenuItem;
        }

        private void OnMouseLeave(SelectableMenuItem<IOverlayMenuItem> menuItem)
        {
            menuItem.ItemData.SetHighlighted(false);
        }

        private void OnMouseEnter(SelectableMenuItem<IOverlayMenuItem> menuItem)
        {
            menuItem.ItemData.SetHighlighted(true);
        }

        private void OnSelectOverlay(SelectableMenuItem<IOverlayMenuItem> menuItem)
        {
            IOverlayMenuItem overlay = menuItem.ItemData;
            // Select also unselects the previously selected overlay through the shared storage,
            // and it selects this overlay's filter and frame.
            overlay.Select();

            menuItem.UpdateIsChecked(overlay);

            // Reloads the provider's cached overlay list, which its can-execute checks read.
            // Without this, those checks would keep the list from construction or from the
            // previous refresh.
            _overlaysCommandProvider.Refresh();
        }
    }
}
