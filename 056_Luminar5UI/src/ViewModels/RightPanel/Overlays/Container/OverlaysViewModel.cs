/*
 * Frame view model for the overlays panel, with a single tab button for the overlays tab. On each
 * navigation to the panel it subscribes to document load starts, starts move-texture mode without
 * awaiting it, and selects the overlays tab. A new document load selects that tab again, and
 * navigating away unsubscribes. Back history is pruned while more than one entry remains, and
 * completely when the overlays tab is current.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Common.Core.Document;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.Core.Overlays;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Tabs;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Container
{
    internal class OverlaysViewModel : TabbedFrameViewModel<BaseOverlaysTabContent>, INavigationItem
    {
        private readonly OverlaysTabViewModel _overlaysTabViewModel;
        private readonly IOverlaysManager _overlaysManager;
        private readonly IDocumentStateReporter _documentStateReporter;
        private readonly List<ITabButton<BaseOverlaysTabContent>> _tabButtons;

        protected override NavigationToViewRightPanelEnum PanelMode => NavigationToViewRightPanelEnum.used_in_overlays_layers;

        public override string BackTitle { get; }

        public OverlaysViewModel(IDispatcher uiDispatcher,
            OverlaysTabViewModel overlaysTabViewModel,
            OverlaysNavigator overlaysNavigator,
            IOverlaysManager overlaysManager,
            IDocumentStateReporter documentStateReporter,
            IImageComposerStorage composerStorage) 
            : base(uiDispatcher, 
                overlaysNavigator,
                composerStorage)
        {
            BackTitle = "Overlays";
            _overlaysTabViewModel = overlaysTabViewModel;
            _overlaysManager = overlaysManager;
            _documentStateReporter = documentStateReporter;
            _tabButtons = new List<ITabButton<BaseOverlaysTabContent>>();
            
            var tabButtonOverlays = new OverlaysTabButtonViewModel(overlaysTabViewModel);
            _tabButtons.Add(tabButtonOverlays);
        }

        public override void OnNavigateTo()
        {
            // Added on each navigation in and removed in OnNavigateFrom, so the handler is active
            // only while the panel is shown.
            _documentStateReporter.NewLoadStarted += NewLoadStarted;
            base.OnNavigateTo();
            // Not awaited, so SetDefaultTab runs before move-texture mode is fully set.
            _overlaysManager.NavigateToMoveTextureModeAsync().DontAwaitLogError();
            SetDefaultTab();
        }

        public override void OnNavigateFrom()
        {
            _documentStateReporter.NewLoadStarted -= NewLoadStarted;
            base.OnNavigateFrom();
        }

        protected override bool NeedClearBackEntries(BaseOverlaysTabContent oldTab, BaseOverlaysTabContent newTab)
        {
            // Returns true for every pair of old and new tabs.
            return true;
        }

        protected override void ClearBackEntries()
        {
            // For example, three back entries on another tab lose two and keep one, while on the
            // overlays tab removal continues until CanGoBack is false.
            while(NeedClearBackEntry())
            {
                MainFrame.RemoveBackEntry();
            }
        }

        protected override List<ITabButton<BaseOverlaysTabContent>> GetTabButtons()
        {
            return _tabButtons;
        }
        
        private bool NeedClearBackEntry()
        {
            var mainFrame = MainFrame;
            // A null MainFrame counts as unable to go back, which ends the loop.
            bool result = mainFrame?.CanGoBack ?? false;
            return (result && GetBackEntriesCount() > 1) || 
                   (result && IsDefaultTab());
        }

        private int GetBackEntriesCount()
        {
            // OfType<object> turns the non-generic BackStack into a sequence, so Count can be
            // used.
            return MainFrame.BackStack.OfType<object>().Count();
        }

        private bool IsDefaultTab()
        {
            // Compares by reference with the tab view model passed to the constructor.
            return CurrentTab == _overlaysTabViewModel;
        }

        private void NewLoadStarted(Task<IImageDocument>loadTask)
        {
            // The load task is neither awaited nor inspected; the start of any load is enough to
            // return to the overlays tab.
            SetDefaultTab();
        }

        private void SetDefaultTab()
        {
            CurrentTab = _overlaysTabViewModel;
        }
    }
}
