/*
 * Backs the edit menu's undo and redo items by forwarding them to the history service of the
 * container's current image document. Whether history stepping is allowed at all is decided by
 * navigation events: the constructor subscribes to navigation and history-step events, and both
 * are delivered on the UI thread. Each handler invokes the change callbacks so the view calls
 * GetCanUndoInHistory and GetCanRedoInHistory again. Both queries return false until a navigation
 * event has switched stepping on.
 */
using Common.Core.Events.HistoryEvents;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Luminar.Core.Containers;
using Prism.Events;
using System;

namespace Luminar.TopMenu.Models
{
    public class EditMenuModel
    {
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Set to false at construction and at the start of every navigation event; it becomes true
        /// only for the editing modules listed in OnNavigationToModuleChanged, and it gates both
        /// history queries.
        /// </summary>
        private bool _canStepInHistory;
        private readonly LuminarContainer _container;

        /// <summary>
        /// Delegate fields that the view assigns; they are invoked with no arguments whenever undo
        /// or redo availability may have changed, and an unset field is skipped.
        /// </summary>
        public Action CanCanUndoInHistoryChanged;
        public Action CanCanRedoInHistoryChanged;

        public EditMenuModel(LuminarContainer container)
        {
            _container = container;

            _eventAggregator = EventInstance.EventAggregator;
            Init();
        }

        /// <summary>
        /// The method is async void, so callers cannot await it or see its outcome; cancellation
        /// through the document's token is swallowed and the method simply ends.
        /// </summary>
        public async void UndoInHistory()
        {
            try
            {
                var document = _container.CurrentImageDocument;
                if (document == null) return;
                await document.HistoryService.Undo(document, _container.DeserializeSpecific, document.CancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public bool GetCanUndoInHistory()
        {
            if (!_canStepInHistory) return false;
            // Once the flag is true, the answer comes from the current document's history service.
            return _container.CurrentImageDocument.HistoryService.GetCanUndo();
        }

        public async void RedoInHistory()
        {
            try
            {
                var document = _container.CurrentImageDocument;
                if (document == null) return;
                await document.HistoryService.Redo(document, _container.DeserializeSpecific, document.CancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public bool GetCanRedoInHistory()
        {
            if (!_canStepInHistory) return false;
            return _container.CurrentImageDocument.HistoryService.GetCanRedo();
        }

        private void Init()
        {
            _canStepInHistory = false;
            _eventAggregator.GetEvent<CurrentStepChanged>().Subscribe(OnHistoryCurrentStepChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread);
        }

        private void OnNavigationToModuleChanged(NavigationToViewEnum mode)
        {
            // Resetting first means any module not listed below, including enum values added
            // later, leaves stepping disabled.
            _canStepInHistory = false;
            switch (mode)
            {
                case NavigationToViewEnum.Edit1:
                case NavigationToViewEnum.Edit2:
                case NavigationToViewEnum.Edit3:
                case NavigationToViewEnum.Edit4:
                case NavigationToViewEnum.Enhance:
                case NavigationToViewEnum.Portrait:
                case NavigationToViewEnum.Watermarking:
                    _canStepInHistory = true;
                    break;
            }

            CanCanUndoInHistoryChanged?.Invoke();
        }

        /// <summary>
        /// The history file name is not used; any change of the current step refreshes both items.
        /// </summary>
        private void OnHistoryCurrentStepChanged(string historyFileName)
        {
            CanCanUndoInHistoryChanged?.Invoke();
            CanCanRedoInHistoryChanged?.Invoke();
        }
    }
}
