/*
 * Presents the edit history as a selectable list and supplies the can-execute rules for the shared
 * undo, redo and save commands. A HistoryStepsModel built from the event aggregator raises events
 * carrying the full step list and the current step id. This view model copies the list, selects
 * the matching step and refreshes the reset command. HistoryStepCommand asks the mediator's
 * HistoryStep command to move to the selected step, while ResetHistoryCommand only moves the
 * selection to the list's last entry.
 */
using Common.Core.Enums;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Messages.Base.Events;
using Common.Infrastructure.Messages.Events.HistoryMessages;
using Common.UI.Controls.History.Models;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Luminar.RightPanel.ViewModels.Tabs
{
    public class HistoryStepsTabViewModel : BaseEditTabViewModel
    {
        private readonly HistoryStepsModel _historyStepsModel;
        private ObservableCollection<IHistoryStepInfo> _historyStepsList;
        private IHistoryStepInfo _selectedHistoryStep;
        private string _selectedHistoryStepGuid;
        private ICommonCommandMediatorContainer _mediatorContainer;
        private DelegateCommand _resetHistoryCommand;
        private DelegateCommand _historyStepCommand;

        public ObservableCollection<IHistoryStepInfo> HistoryStepsList
        {
            get => _historyStepsList;
            set
            {
                if (_historyStepsList != value)
                {
                    _historyStepsList = value;
                    RaisePropertyChanged();
                }
            }
        }

        public IHistoryStepInfo SelectedHistoryStep
        {
            get => _selectedHistoryStep;
            set
            {
                if (_selectedHistoryStep != value)
                {
                    _selectedHistoryStep = value;
                    RaisePropertyChanged();
                }
            }
        }

        public DelegateCommand HistoryStepCommand => _historyStepCommand ?? (_historyStepCommand = new DelegateCommand(HistoryStepCommandExecute));

        public DelegateCommand ResetHistoryCommand => _resetHistoryCommand ?? (_resetHistoryCommand = new DelegateCommand(ResetHistoryCommandExecute, ResetHistoryCommandCanExecute));

        public HistoryStepsTabViewModel(IEventAggregator eventAggregator, string name) : base(name, ButtonType.History)
        {
            _historyStepsModel = new HistoryStepsModel(eventAggregator);
            Init();
        }

        /// <summary>
        /// Returns true only when there are at least two steps and the model allows undo/redo. A
        /// null list gives false because the lifted comparison on a null count is false, and a
        /// single-step list also gives false.
        /// </summary>
        public bool HistoryCommandCanExecute()
        {
            return HistoryStepsList?.Count > 1 && _historyStepsModel.CanExecuteUndoRedoHistory();
        }

        private void Init()
        {
            // Lets the model itself trigger a re-query of the reset command's enabled state.
            _historyStepsModel.ResetHistoryCanExecuteAction = ResetHistoryCommand.RaiseCanExecuteChanged;
            _historyStepsModel.HistoryStepsListChanged += HistoryStepsListChanged;
            _historyStepsModel.HistoryCurrentStepChanged += HistoryCurrentStepChanged;
            // The Undo, Redo and Save commands are shared through the mediator singleton. This tab
            // installs their can-execute functions, and Save reuses the Undo rule.
            _mediatorContainer = Common.Infrastructure.Mediators.CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            _mediatorContainer.HistoryCommands.Redo.FunctionCanExecute = RedoCommandCanExecute;
            _mediatorContainer.HistoryCommands.Undo.FunctionCanExecute = UndoCommandCanExecute;
            _mediatorContainer.FilesCommands.Save.FunctionCanExecute = UndoCommandCanExecute;
        }

        /// <summary>
        /// Records the current step id so that HistoryStepCommandExecute can skip a request for the
        /// step that is already active. If no list entry has that id, the selection becomes null.
        /// </summary>
        private void HistoryCurrentStepChanged(string id)
        {
            _selectedHistoryStepGuid = id;
            var historyStepInfo = HistoryStepsList.FirstOrDefault(x => x.Guid == id);
            SelectedHistoryStep = historyStepInfo;
            RaiseCanExecuteHistoryCommandChanged();
        }

        private void HistoryStepsListChanged(IEnumerable<IHistoryStepInfo> list)
        {
            HistoryStepsList = new ObservableCollection<IHistoryStepInfo>(list);
            RaiseCanExecuteHistoryCommandChanged();
        }

        private void RaiseCanExecuteHistoryCommandChanged()
        {
            ResetHistoryCommand.RaiseCanExecuteChanged();
        }

        private void ResetHistoryCommandExecute()
        {
            // Only moves the selection and does not run the history step command. The command is
            // enabled only when the list is non-empty and its last entry is not already selected.
            SelectedHistoryStep = HistoryStepsList?[HistoryStepsList.Count - 1];
        }

        private bool ResetHistoryCommandCanExecute()
        {
            return HistoryStepsList != null && HistoryStepsList.Count > 0 && SelectedHistoryStep != HistoryStepsList[HistoryStepsList.Count - 1];
        }

        private void HistoryStepCommandExecute()
        {
            // Skips the request when nothing is selected or when the selection is already the
            // current step, as it is right after HistoryCurrentStepChanged sets it.
            if (SelectedHistoryStep == null || _selectedHistoryStepGuid == SelectedHistoryStep.Guid)
                return;
            // A cancelled step operation is swallowed, so the command returns quietly instead of
            // throwing.
            try
            {
                _mediatorContainer.HistoryCommands.HistoryStep.Execute(SelectedHistoryStep.Guid);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Undo is allowed when a step is selected, that step is not the list's last entry, and the
        /// model permits undo/redo. With three entries and the first one selected, this returns
        /// true.
        /// </summary>
        private bool UndoCommandCanExecute()
        {
            if (HistoryStepsList != null && HistoryStepsList.Count > 0 && SelectedHistoryStep != null && 
                SelectedHistoryStep != HistoryStepsList[HistoryStepsList.Count - 1] &&
                _historyStepsModel.CanExecuteUndoRedoHistory())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors the undo rule but checks against the first entry. With three entries and the
        /// first one selected, redo is disabled while undo stays enabled.
        /// </summary>
        private bool RedoCommandCanExecute()
        {
            if (HistoryStepsList != null && HistoryStepsList.Count > 0 && SelectedHistoryStep != null && SelectedHistoryStep != HistoryStepsList[0] &&
                _historyStepsModel.CanExecuteUndoRedoHistory())
            {
                return true;
            }

            return false;
        }
    }
}
