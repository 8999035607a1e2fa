/*
 * Connects the erase controls' UI actions to an erase-controls model. Two commands are created on
 * first use: one applies the erase and one clears the mask. Applying publishes a blocking progress
 * message, awaits the model's asynchronous erase, hides the progress, then sends analytics and
 * closes a performance-log span. At construction, shared mediator commands for brush size and
 * erase mode are bound to the model's methods. Init must run in the constructor so that the logger
 * exists before either command executes.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.Filters.Edits;
using Luminar5.UI.Models.Modes.Erase;
using Prism.Commands;
using Prism.Events;
using System.Windows.Input;

namespace Luminar5.UI.ViewModels.RightPanel.Instruments.Erase
{
    public class EraseControlsViewModel : ObservableItem
    {
        private const string _instrumentName = "Erase";

        private readonly IEventAggregator _eventAggregator;
        private readonly IEditsManager _editsManager;
        private readonly EraseControlsModel _model;

        /// <summary>
        /// Created on first access by the matching getter; later accesses return the same instance.
        /// </summary>
        private DelegateCommand _eraseCommand;
        private DelegateCommand _clearMaskCommand;
        private IPerformanceLogger _logger;

        #region Commands

        public DelegateCommand EraseCommand
        {
            get
            {
                return _eraseCommand ??= new DelegateCommand(EraseCommandExecute);
            }
        }

        public ICommand ClearMaskCommand
        {
            get
            {
                return _clearMaskCommand ??= new DelegateCommand(ClearMaskCommandExecute);
            }
        }

        #endregion

        /// <summary>
        /// The model is stored before Init runs, because Init binds mediator commands to its
        /// methods.
        /// </summary>
        public EraseControlsViewModel(EraseControlsModel model, IEditsManager editsManager)
        {
            _model = model;
            _editsManager = editsManager;

            // The event aggregator is taken from a static container rather than passed in, and is
            // used only to show and hide progress.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            Init();
        }

        #region Public Methods

        /// <summary>
        /// Called by the instrument view model's select and deselect callbacks, which both route
        /// here.
        /// </summary>
        public void ChangeEraseMode()
        {
            _model.ChangeEraseMode();
        }

        #endregion

        #region Protected and Private Methods

        private void Init()
        {
            _logger = LoggersFactory.CreatePerformanceLogger();

            // Each shared mode command receives an execute action and a can-execute function from
            // the model, so its availability follows the model's own checks.
            ICommonCommandMediatorContainer commonCommandMediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

            commonCommandMediatorContainer.ModesCommands.DecreaseBrushSizeErase.ActionExecute = _model.DescreaseBrushSize;
            commonCommandMediatorContainer.ModesCommands.IncreaseBrushSizeErase.ActionExecute = _model.IncreaseBrushSize;

            commonCommandMediatorContainer.ModesCommands.DecreaseBrushSizeErase.FunctionCanExecute = _model.CanDescreaseBrushSize;
            commonCommandMediatorContainer.ModesCommands.IncreaseBrushSizeErase.FunctionCanExecute = _model.CanIncreaseBrushSize;

            commonCommandMediatorContainer.ModesCommands.ChangeEraseMode.ActionExecute = _model.ChangeEraseMode;
            commonCommandMediatorContainer.ModesCommands.ChangeEraseMode.FunctionCanExecute = _model.CanChangeEraseMode;
        }

        private async void EraseCommandExecute()
        {
            // The span opened here is closed only after the erase, the progress hide and the
            // analytics call have all completed.
            _logger.WriteLogStart("Erase Apply", false);

            _eventAggregator.GetEvent<Common.Infrastructure.Events.UIEvents.ShowProgress>().Publish(new Common.Infrastructure.DataModels.BlockingProgressInfo(TranslatorExtension.Translate("Applying Erase...")));

            // The progress overlay published above stays up across this await and is hidden only
            // once the erase task finishes.
            await _model.EraseAsync().FreeContext();

            _eventAggregator.GetEvent<Common.Infrastructure.Events.UIEvents.HideProgress>().Publish();

            // Analytics for applying the erase are sent after the erase completes, not when the
            // command is issued.
            _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.EraseNavigationApply);

            _logger.WriteLogEnd("Erase Apply");
        }

        /// <summary>
        /// Clearing the mask runs synchronously and shows no progress, unlike applying the erase.
        /// </summary>
        private void ClearMaskCommandExecute()
        {
            _model.ClearMask();
            _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.EraseClear);
        }

        #endregion
    }
}
