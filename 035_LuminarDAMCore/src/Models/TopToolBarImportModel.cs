/*
 * Tracks whether the top toolbar's import menu and its three import actions are enabled,
 * recomputing them whenever navigation to a module is published through the shared Prism event
 * aggregator. The constructor takes the aggregator from a static container and subscribes at once,
 * so the flags are valid from construction. Listeners to MenuEnabledChanged then read the
 * properties.
 */
using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using Prism.Events;

namespace Luminar.DAM.Core.Models
{
    public class TopToolBarImportModel
    {
        private readonly IEventAggregator _eventAggregator;

        public event Action MenuEnabledChanged;

        #region Constructors

        public TopToolBarImportModel()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            Init();
        }
        #endregion

        #region properties
        public bool IsMenuEnabled { get; private set; }

        internal bool IsImportImagesEnabled { get; private set; }

        internal bool IsOpenImagesEnabled { get; private set; }

        internal bool IsAddReferencedFolderEnabled { get; private set; }
        #endregion

        #region private methods
        private void Init()
        {
            IsMenuEnabled = true;
            IsImportImagesEnabled = true;
            IsOpenImagesEnabled = true;
            IsAddReferencedFolderEnabled = true;

            // ThreadOption.UIThread makes Prism run the handler, and so raise MenuEnabledChanged,
            // on the UI thread.
            _eventAggregator
                .GetEvent<NavigationToModuleEvent>()
                .Subscribe(OnNavigationToModule, ThreadOption.UIThread);
        }

        private void OnNavigationToModule(NavigationToViewEnum view)
        {
            // Flags are reset to enabled first, so leaving a listed module, say Print for a module
            // not listed, turns the menu back on.
            IsMenuEnabled = true;
            IsImportImagesEnabled = true;
            IsOpenImagesEnabled = true;
            IsAddReferencedFolderEnabled = true;
            // The choice uses the module NavigationManager reports as current at the time of the
            // event.
            switch (NavigationManager.Instance.GetCurrentModule())
            {
                case NavigationToViewEnum.BeforeAfter:
                case NavigationToViewEnum.StyleContainer:
                case NavigationToViewEnum.LensCorrection:
                case NavigationToViewEnum.LocalAdjustments:
                case NavigationToViewEnum.Projects:
                case NavigationToViewEnum.Effects:
                case NavigationToViewEnum.Print:
                case NavigationToViewEnum.Web:
                case NavigationToViewEnum.Backup:
                case NavigationToViewEnum.Share:
                case NavigationToViewEnum.Texturize:
                case NavigationToViewEnum.MyPreset:
                    IsMenuEnabled = false;
                    IsImportImagesEnabled = false;
                    IsOpenImagesEnabled = false;
                    IsAddReferencedFolderEnabled = false;
                    break;
            }

            // Raised after every navigation, even when no flag changed.
            MenuEnabledChanged?.Invoke();
        }
        #endregion
    }
}
