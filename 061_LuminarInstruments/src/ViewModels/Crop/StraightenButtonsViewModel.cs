/*
 * Backs the crop panel's automatic horizon button, which is enabled once the crop control reports
 * it is loaded. Running it asks the shared crop image model for the automatic horizon angle, tells
 * the hint executor that the crop instrument was used, and sends the AI_Horizon analytics event.
 */
using Common.Crop.Models;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;
using Luminar.Core.Interfaces.Tutorial;

namespace Luminar.Instruments.ViewModels.Crop
{
    [Luminar.Filters.FilterItemDisplay(Margin = Luminar.Filters.FilterItemMargin.Bottom)]
    public class StraightenButtonsViewModel : BaseFilterItem
    {       
        private readonly CropImageModel _cropImageModel;
        private readonly IHintExecutor _hintExecutor;

        #region Properties

        public DelegateCommand HorizontalAICommand
        {
            get { return _horizontalAICommand ?? (_horizontalAICommand = new DelegateCommand(HorizontalAICommandExecute, HorizontalAICommandCanExecute)); }
        }

        #endregion Properties

        #region Fields

        private DelegateCommand _horizontalAICommand;
        /// <summary>
        /// False until the first CropControlLoaded event, so the button starts disabled.
        /// </summary>
        private bool _isCropControlLoaded;

        #endregion Fields

        #region Ctor

        public StraightenButtonsViewModel(CropImageModel cropImageModel, IHintExecutor hintExecutor)
        {
            _cropImageModel = cropImageModel.OrThrowIfNull(nameof(cropImageModel));
            this._hintExecutor = hintExecutor;

            _cropImageModel.CropControlLoaded += OnCropControlLoaded;
        }

        private void OnCropControlLoaded(bool isLoaded)
        {
            _isCropControlLoaded = isLoaded;
            HorizontalAICommand.RaiseCanExecuteChanged();
        }

        #endregion Ctor

        #region Commands

        public bool HorizontalAICommandCanExecute()
        {
            return _isCropControlLoaded;
        }

        public void HorizontalAICommandExecute()
        {
            // Any value this call returns is not used here.
            _cropImageModel.GetAutoHorizonAngle();

            _hintExecutor.InstrumentChanged(Common.Infrastructure.Enums.FilterType.Crop);

            Analytics.Send(AnalyticsEventsEnum.AI_Horizon);
        }
        #endregion Commands
    }
}
