/*
 * Connects a GenErase controls model to app-wide mediator commands and exposes Erase and ClearMask
 * commands for the panel. Subscribe points the brush-size shortcuts and the mode toggle at the
 * model, and Unsubscribe sets them back to null. The brush panel calls these from OnNavigateTo and
 * OnNavigateFrom, so the shortcuts act on this model only while its panel is open.
 */
using Common.Infrastructure.Mediators.Commands.Modes;
using Common.Infrastructure.Mediators;
using Common.MVVM;
using Luminar5.UI.Models.Modes.GenErase;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public class GenerativeEraseControlsViewModel : ObservableItem
    {
        #region Fields

        private GenEraseControlsModel _model;

        private ICommonCommandMediatorContainer _mediatorContainer;

        #endregion

        #region Commands

        private DelegateCommand<string> _eraseCommand;

        public DelegateCommand<string> EraseCommand =>
            _eraseCommand ?? (_eraseCommand = new DelegateCommand<string>(EraseCommandExecute));

        private DelegateCommand _clearMaskCommand;

        public DelegateCommand ClearMaskCommand =>
            _clearMaskCommand ?? (_clearMaskCommand = new DelegateCommand(ClearMaskCommandExecute));

        #endregion

        #region ctor

        public GenerativeEraseControlsViewModel(GenEraseControlsModel model)
        {
            _model = model;

            // Taken once from the shared container instance, so the assignments in Subscribe
            // replace whatever handlers another view set on the same commands.
            _mediatorContainer =
                CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
        }

        #endregion

        #region Methods

        public void ChangeEraseMode()
        {
            _model.ChangeEraseMode();
        }

        public void Subscribe()
        {
            // The action and the can-execute check for each shortcut are set together, so the
            // command disables itself at the model's size limits.
            _mediatorContainer.ModesCommands.DecreaseBrushSizeGenErase.ActionExecute = _model.DescreaseBrushSize;
            _mediatorContainer.ModesCommands.IncreaseBrushSizeGenErase.ActionExecute = _model.IncreaseBrushSize;
            _mediatorContainer.ModesCommands.DecreaseBrushSizeGenErase.FunctionCanExecute =
                _model.CanDescreaseBrushSize;
            _mediatorContainer.ModesCommands.IncreaseBrushSizeGenErase.FunctionCanExecute =
                _model.CanIncreaseBrushSize;

            _mediatorContainer.ModesCommands.ChangeGenEraseBrushMode.ActionExecute = _model.ChangeEraseMode;
            _mediatorContainer.ModesCommands.ChangeGenEraseBrushMode.FunctionCanExecute = _model.CanChangeEraseMode;
        }

        public void Unsubscribe()
        {
            // Nulling all six members leaves the shared commands with no handler; it does not
            // check whether this instance set them.
            _mediatorContainer.ModesCommands.DecreaseBrushSizeGenErase.ActionExecute = null;
            _mediatorContainer.ModesCommands.IncreaseBrushSizeGenErase.ActionExecute = null;
            _mediatorContainer.ModesCommands.DecreaseBrushSizeGenErase.FunctionCanExecute = null;
            _mediatorContainer.ModesCommands.IncreaseBrushSizeGenErase.FunctionCanExecute = null;

            _mediatorContainer.ModesCommands.ChangeGenEraseBrushMode.ActionExecute = null;
            _mediatorContainer.ModesCommands.ChangeGenEraseBrushMode.FunctionCanExecute = null;
        }

        #endregion

        #region Command handlers

        /// <summary>
        /// Passes the prompt on unchanged to the model.
        /// </summary>
        private void EraseCommandExecute(string prompt)
        {
            _model.Erase(prompt);
        }

        private void ClearMaskCommandExecute()
        {
            _model.ClearMask();
        }

        #endregion

    }
}
