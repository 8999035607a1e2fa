/*
 * Builds the right panel's "More" context menu: revert, sync, copy and paste of adjustments, plus
 * a checkable histogram toggle. Each menu command wraps a command taken from the shared command
 * mediator containers, so the menu runs the same operations as other entry points. The histogram
 * item's check mark starts from the stored settings. After that, a HistogramVisibilityChangedEvent
 * handled on the UI thread keeps it in step. In plugin mode the sync, copy and paste entries are
 * left out.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.ViewModels;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Plugin;
using Common.UI;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Settings;
using Luminar.RightPanel.Tabs.Buttons;
using Prism.Commands;
using Prism.Events;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Luminar.RightPanel.ViewModels.TabButtons
{
    public class MenuButtonViewModel : ObservableItem, ITabButton
    {
        /// <summary>
        /// Read only once, to set the histogram item's initial check mark.
        /// </summary>
        private readonly IDAMSettings _settings;
        /// <summary>
        /// Kept as a field so the event handler updates the check mark of the same item instance
        /// that was placed in the menu.
        /// </summary>
        private ICommonMenuItem _showHideLayerMenuItem;

        /// <summary>
        /// Init assigns an empty collection, then InitMoreMenu replaces it with a new collection
        /// rather than filling it in place.
        /// </summary>
        public ObservableCollection<ICommonMenuItem> MoreContextMenuItems { get; set; }

        public DelegateCommand HistogramCommand { get; }
        public DelegateCommand ResetAdjustmentsCommand { get; }
        public DelegateCommand CopyAdjustmentsCommand { get; }
        public DelegateCommand PasteAdjustmentsCommand { get; }
        public DelegateCommand SyncAdjustmentsCommand { get; }

        public string ToolTipText => TranslatorExtension.Translate("More");

        private readonly string _showHistogramPanel = TranslatorExtension.Translate("Show Histogram");

        public MenuButtonViewModel(IDAMSettings settings, IEventAggregator eventAggregator)
        {
            _settings = settings;

            // With a null aggregator the subscription is skipped, and the histogram check mark
            // stays at its initial settings value.
            eventAggregator?.GetEvent<HistogramVisibilityChangedEvent>()
                       .Subscribe(OnHistogramVisibilityChangedEvent, ThreadOption.UIThread);

            var commonCommandMediator = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            var damCommandMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

            HistogramCommand = commonCommandMediator.PanelsVisibilityCommands.HistogramPanelVisibilityChange.ToDelegateCommand();
            ResetAdjustmentsCommand = damCommandMediatorContainer.GalleryCommands.ResetAdjustment.ToDelegateCommand();
            CopyAdjustmentsCommand = damCommandMediatorContainer.GalleryCommands.CopyAdjustment.ToDelegateCommand();
            PasteAdjustmentsCommand = damCommandMediatorContainer.GalleryCommands.PasteAdjustment.ToDelegateCommand();
            SyncAdjustmentsCommand = damCommandMediatorContainer.GalleryCommands.SyncAdjustment.ToDelegateCommand();

            // Must run after the command properties are set, because every menu item captures a
            // command reference when it is created.
            Init();
        }

        private void Init()
        {
            MoreContextMenuItems = new ObservableCollection<ICommonMenuItem>();
            InitMoreMenu();
        }

        private void InitMoreMenu()
        {
            _showHideLayerMenuItem = new MenuSelectableItem(_showHistogramPanel, HistogramCommand);
            _showHideLayerMenuItem.IsChecked = _settings.IsHistogramVisible;

            var contextMenuItems = new List<ICommonMenuItem>();

            contextMenuItems.Add(new MenuSelectableItem(TranslatorExtension.Translate("Revert to Original"), ResetAdjustmentsCommand));
            contextMenuItems.Add(new MenuSeparator());

            // In plugin mode the menu holds only Revert to Original, one separator and the
            // histogram toggle.
            if (!PluginHelper.Instance.IsPluginMode)
            {
                contextMenuItems.Add(new MenuSelectableItem(TranslatorExtension.Translate("Sync Adjustments"), SyncAdjustmentsCommand));
                contextMenuItems.Add(new MenuSeparator());
                contextMenuItems.Add(new MenuSelectableItem(TranslatorExtension.Translate("Copy Adjustments"), CopyAdjustmentsCommand));
                contextMenuItems.Add(new MenuSelectableItem(TranslatorExtension.Translate("Paste Adjustments"), PasteAdjustmentsCommand));
                contextMenuItems.Add(new MenuSeparator());
            }

            // The histogram toggle is added last in both modes, after the trailing separator.
            contextMenuItems.Add(_showHideLayerMenuItem);

            MoreContextMenuItems = new ObservableCollection<ICommonMenuItem>(contextMenuItems);
        }

        /// <summary>
        /// The state comes from the event payload, so the check mark follows the panel however its
        /// visibility was changed.
        /// </summary>
        private void OnHistogramVisibilityChangedEvent(bool state)
        {
            _showHideLayerMenuItem.IsChecked = state;
        }
    }
}
