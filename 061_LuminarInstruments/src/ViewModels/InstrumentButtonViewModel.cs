/*
 * Button for the SelectiveColor feature that is enabled only after the crop control reports it is
 * loaded, and that checks freemium attempts before running its action. When the crop control
 * loads, the button subscribes to the freemium helper's events, refreshes the remaining attempts
 * and re-queries can-execute. On execution, a freemium user on a non-tutorial photo either gets
 * the upgrade prompt when no attempts remain or spends an attempt. Then IsInProcess is set and the
 * base runs the action. IsInProcess is cleared by CommandExecuted or by the next crop-control
 * load.
 */
using System;
using Common.Crop.Models;
using Common.Settings.Freemium;
using Common.Web.Interfaces;

namespace Luminar.Instruments.ViewModels
{
    public class InstrumentButtonViewModel : InstrumentExecuteButtonViewModel
    {
        private bool _isCropControlLoaded;
        private bool _isInProcess;
        private int _remainingAttemptsCount;
        private readonly CropImageModel _cropImageModel;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        
        /// <summary>
        /// Read straight from the helper with no notification of its own, so it is raised by hand
        /// whenever freemium info is refreshed; IsTutorialPhoto works the same way.
        /// </summary>
        public bool IsFreemium
        {
            get { return _freemiumFeatureHelper.IsFreemium; }
        }
        
        public bool IsTutorialPhoto
        {
            get { return _cropImageModel.IsImageTutorial; }
        }
        
        public bool IsInProcess
        {
            get { return _isInProcess; }
            set { SetProperty(ref _isInProcess, value); }
        }
        
        public int RemainingAttemptsCount
        {
            get { return _remainingAttemptsCount; }
            set { SetProperty(ref _remainingAttemptsCount, value); }
        }

        public InstrumentButtonViewModel(string buttonText, Action buttonAction, CropImageModel cropImageModel, IFreemiumFeatureHelper freemiumFeatureHelper, Func<bool> buttonActionCanExecute = null, string automationId = null)
            : base(buttonText, buttonAction, buttonActionCanExecute, automationId)
        {
            _cropImageModel = cropImageModel;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            cropImageModel.CropControlLoaded += OnCropControlLoaded;
        }

        public void CommandExecuted()
        {
            IsInProcess = false;
        }
        
        private void OnCropControlLoaded(bool isLoaded)
        {
            InitFreemiumInfo();
            IsInProcess = false;
            RaisePropertyChanged("IsTutorialPhoto");
            // The loaded flag must be stored before RaiseCanExecuteChanged, because
            // ButtonCommandCanExecute reads it to decide whether the button is enabled.
            _isCropControlLoaded = isLoaded;
            ButtonCommand.RaiseCanExecuteChanged();
        }
        
        protected override void ButtonCommandExecute()
        {
            if (CanProcess(FreemiumFeatures.SelectiveColor))
            {
                IsInProcess = true;
                base.ButtonCommandExecute();
            }
        }
        
        /// <summary>
        /// Replaces the base predicate entirely, so any buttonActionCanExecute passed to the
        /// constructor is not consulted.
        /// </summary>
        protected override bool ButtonCommandCanExecute()
        {
            return _isCropControlLoaded;
        }

        private void InitFreemiumInfo()
        {
            _freemiumFeatureHelper.AttemptsCountChanged += OnAttemptsCountChanged;
            _freemiumFeatureHelper.UpdateFreemiumInfoForUser += OnUpdateFreemiumInfoForUser;
            RaisePropertyChanged("IsFreemium");
            RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumFeatures.SelectiveColor);
        }

        private void OnUpdateFreemiumInfoForUser()
        {
            RaisePropertyChanged("IsFreemium");
            RaisePropertyChanged("IsTutorialPhoto");
            RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumFeatures.SelectiveColor);
        }

        private void OnAttemptsCountChanged(FreemiumFeatures freemiumFeatures)
        {
            // Uses the feature carried by the event, while the other refreshes always ask for
            // SelectiveColor.
            RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(freemiumFeatures);
        }

        /// <summary>
        /// Example: a freemium user on a non-tutorial photo with 0 attempts left gets ShowUpgrade
        /// and false. With 3 left, ChangeAttemptsCount is called and true is returned. Non-freemium
        /// users and tutorial photos skip the check and always get true.
        /// </summary>
        private bool CanProcess(FreemiumFeatures freemiumFeatures)
        {
            var canProcess = true;

            if (_freemiumFeatureHelper.IsFreemium && !IsTutorialPhoto)
            {
                if (_freemiumFeatureHelper.GetRemainingAttemptsCount(freemiumFeatures) <= 0)
                {
                    _freemiumFeatureHelper.ShowUpgrade();
                    canProcess = false;
                }
                else
                {
                    _freemiumFeatureHelper.ChangeAttemptsCount(freemiumFeatures);
                }
            }

            return canProcess;
        }
    }
}
