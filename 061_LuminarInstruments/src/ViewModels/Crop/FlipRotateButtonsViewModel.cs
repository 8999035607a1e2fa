/*
 * Backs three crop-panel buttons, flip horizontal, flip vertical and rotate, by wrapping the image
 * commands of the app-wide command mediator. Each button is enabled only when the crop control has
 * reported it is loaded and the matching shared command can run; rotate uses the RotateLeft
 * command. Executing a button runs the shared command and then tells the hint executor that the
 * crop instrument was used.
 */
using Common.Crop.Models;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Web.Helpers;
using Luminar.Filters;
using Luminar.Filters.ViewModels.Base;
using Luminar.Instruments;
using Luminar.Core.Interfaces.Tutorial;

namespace Luminar.Instruments.ViewModels.Crop
{
    [FilterItemDisplay(Margin = FilterItemMargin.Bottom)]
    public class FlipRotateButtonsViewModel : BaseFilterItem
    {
        /// <summary>
        /// The shared image commands are taken from the mediator once, in the constructor; this
        /// class adds only the loaded gate and the hint notification.
        /// </summary>
        private readonly ImageCommandManager _commonImageCommands;
        private readonly IHintExecutor _hintExecutor;

        #region Properties

        public Prism.Commands.DelegateCommand FlipHorizontalCommand
        {
            get { return _flipHorizontalCommand ?? (_flipHorizontalCommand = new Prism.Commands.DelegateCommand(FlipHorizontalCommandExecute, FlipHorizontalCommandCanExecute)); }
        }

        public Prism.Commands.DelegateCommand FlipVerticalCommand
        {
            get { return _flipVerticalCommand ?? (_flipVerticalCommand = new Prism.Commands.DelegateCommand(FlipVerticalCommandExecute, FlipVerticalCommandCanExecute)); }
        }

        public Prism.Commands.DelegateCommand RotateCommand
        {
            get { return _rotateCommand ?? (_rotateCommand = new Prism.Commands.DelegateCommand(RotateCommandExecute, RotateCommandCanExecute)); }
        }

        #endregion Properties

        #region Fields

        private Prism.Commands.DelegateCommand _flipHorizontalCommand;
        private Prism.Commands.DelegateCommand _flipVerticalCommand;
        private Prism.Commands.DelegateCommand _rotateCommand;
        /// <summary>
        /// Set by CropControlLoaded and false until the first such event, so all three buttons
        /// start disabled.
        /// </summary>
        private bool _isCropControlLoaded;

        #endregion Fields

        #region Ctor

        public FlipRotateButtonsViewModel(IHintExecutor hintExecutor, CropImageModel cropImageModel)
        {
            var commonCommandMediator = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            _commonImageCommands = commonCommandMediator.ImageCommands;
            this._hintExecutor = hintExecutor;

            cropImageModel.CropControlLoaded += CropImageModelOnCropControlLoaded;
        }

        /// <summary>
        /// Asks the view to query all three buttons again. Changes in the shared commands' own
        /// CanExecute also show up when this runs, because these commands raise the notification
        /// only here.
        /// </summary>
        private void CropImageModelOnCropControlLoaded(bool isLoaded)
        {
            _isCropControlLoaded = isLoaded;
            FlipHorizontalCommand.RaiseCanExecuteChanged();
            FlipVerticalCommand.RaiseCanExecuteChanged();
            RotateCommand.RaiseCanExecuteChanged();
        }

        #endregion Ctor

        #region Commands

        public bool FlipHorizontalCommandCanExecute()
        {
            return _isCropControlLoaded && _commonImageCommands.FlipHorizontal.CanExecute();
        }

        private bool FlipVerticalCommandCanExecute()
        {
            return _isCropControlLoaded && _commonImageCommands.FlipVertical.CanExecute();
        }

        private bool RotateCommandCanExecute()
        {
            return _isCropControlLoaded && _commonImageCommands.RotateLeft.CanExecute();
        }

        /// <summary>
        /// The execute methods do not check the loaded gate themselves; the button's CanExecute
        /// handles that.
        /// </summary>
        public void FlipHorizontalCommandExecute()
        {
            _commonImageCommands.FlipHorizontal.Execute();
            RaiseInstrumentChanged();
        }

        public void FlipVerticalCommandExecute()
        {
            _commonImageCommands.FlipVertical.Execute();
            RaiseInstrumentChanged();
        }

        public void RotateCommandExecute()
        {
            _commonImageCommands.RotateLeft.Execute();
            RaiseInstrumentChanged();
        }

        #endregion Commands

        #region Methods

        /// <summary>
        /// All three buttons report to the hint executor as the crop instrument.
        /// </summary>
        private void RaiseInstrumentChanged()
        {
            _hintExecutor.InstrumentChanged(Common.Infrastructure.Enums.FilterType.Crop);
        }

        #endregion Methods
    }
}
