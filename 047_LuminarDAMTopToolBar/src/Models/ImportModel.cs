/*
 * Tracks whether the import menu and its three actions are enabled, based on which module is
 * current. All four flags start enabled and are recomputed on each NavigationToModuleEvent, which
 * is handled on the UI thread. MenuEnabledChanged is then raised so listeners can read the new
 * property values.
 */
using Common.Infrastructure.DialogService;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Messages;
using Common.Settings;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.FolderWatch;
using Prism.Events;
using System;

namespace Luminar.DAM.TopToolBar.Models
{
    internal class ImportModel
    {
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Carries no arguments; handlers re-read the four properties after it fires.
        /// </summary>
        internal event Action MenuEnabledChanged;

        public ImportModel()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            Init();
        }

        internal bool IsMenuEnabled { get; private set; }

        internal bool IsImportImagesEnabled { get;  private set; }

        internal bool IsOpenImagesEnabled { get; private set; }

		internal bool IsAddReferencedFolderEnabled { get; private set; }

        /// <summary>
        /// Flags start enabled because no navigation event may have arrived yet; the current module
        /// is not queried here.
        /// </summary>
        private void Init()
        {
            IsMenuEnabled = true;
            IsImportImagesEnabled = true;
            IsOpenImagesEnabled = true;
            IsAddReferencedFolderEnabled = true;

            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModule, ThreadOption.UIThread);
        }

		/// <summary>
		/// All flags are restored on each navigation, then cleared again when an edit view is
		/// active.
		/// </summary>
		private void OnNavigationToModule(NavigationToViewEnum view)
		{
			IsMenuEnabled = true;
			IsImportImagesEnabled = true;
			IsOpenImagesEnabled = true;
			IsAddReferencedFolderEnabled = true;

			// The current module is read from NavigationManager rather than taken from the event
			// argument.
			var viewName = NavigationManager.Instance.GetCurrentModule();

			if (viewName == NavigationToViewEnum.EraserEditView || viewName == NavigationToViewEnum.ErasingEditingView 
				|| viewName == NavigationToViewEnum.PortraitEditingView || viewName == NavigationToViewEnum.PortraitRelightEditView)
			{
				IsMenuEnabled = false;
				IsImportImagesEnabled = false;
				IsOpenImagesEnabled = false;
				IsAddReferencedFolderEnabled = false;
			}

			// Raised on every navigation, even when no flag changed.
			MenuEnabledChanged?.Invoke();
		}
    }
}
