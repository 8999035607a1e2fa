/*
 * Drives a rating prompt with three rating choices and a close action, and reports each outcome
 * through CloseRequest as a MessageBoxResult. The excellent choice closes at once with Yes. Poor
 * and average instead build a feedback page address from the user token, check the network and
 * show the feedback area. Closing then returns No when feedback is shown and the network is up,
 * and Cancel otherwise; the close event goes to analytics only when feedback was never shown.
 */
using System;
using System.Windows;
using Common.Infrastructure.Logics.Special;
using Common.MVVM;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs
{
    public class PreRatingDialogViewModel : ObservableItem
    {
        private readonly EvderiaAPIHelper _evderiaAPIHelper;
        private readonly ILicenseChecker _licenseChecker;
        private readonly ISpecialWebHelper _specialWebHelper;

        private bool _isFeedbackVisible;
        private bool _isConnected;
        
        private DelegateCommand _excellentRateCommand;
        private DelegateCommand _poorRateCommand;
        private DelegateCommand _averageRateCommand;

        /// <summary>
        /// Handlers receive the result chosen by the commands below; nothing is raised if no
        /// handler is attached.
        /// </summary>
        public event EventHandler<MessageBoxResult> CloseRequest;

        public int BrowserHeight 
            => 380;

        public int BrowserWidth
            => 532;

        /// <summary>
        /// A plain auto-property, so RateCommandExecute raises its change notification by hand.
        /// </summary>
        public string BrowserUri { get; set; }
        public bool IsFeedbackVisible
        {
            get => _isFeedbackVisible;
            set => SetProperty(ref _isFeedbackVisible, value);
        }

        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        public DelegateCommand ExcellentRateCommand 
            => _excellentRateCommand ?? new DelegateCommand(OnExcellentRateCommandExecute);

        public DelegateCommand PoorRateCommand 
            => _poorRateCommand ?? new DelegateCommand(OnPoorRateCommandExecute);

        public DelegateCommand AverageRateCommand 
            => _averageRateCommand ?? new DelegateCommand(OnAverageRateCommandExecute);

        public DelegateCommand CloseCommand 
            => _poorRateCommand ?? new DelegateCommand(OnCloseCommandExecute);

        public PreRatingDialogViewModel(
                EvderiaAPIHelper evderiaAPIHelper,
                ILicenseChecker licenseChecker,
                ISpecialWebHelper specialWebHelper

            )
        {
            _evderiaAPIHelper = evderiaAPIHelper;
            _licenseChecker = licenseChecker;
            _specialWebHelper = specialWebHelper;
        }

        private void OnExcellentRateCommandExecute()
        {
            // The close request is raised before the analytics event is sent.
            RaiseCloseRequest(MessageBoxResult.Yes);
            Analytics.Send(AnalyticsEventsEnum.RatingDialog_ExcellentRate_Success);
        }

        private void OnPoorRateCommandExecute()
        {
            RateCommandExecute();
            Analytics.Send(AnalyticsEventsEnum.RatingDialog_PoorRate_Success);
        }

        private void OnAverageRateCommandExecute()
        {
            RateCommandExecute();
            Analytics.Send(AnalyticsEventsEnum.RatingDialog_AverageRate_Success);
        }

        private void RateCommandExecute()
        {
            BrowserUri = _evderiaAPIHelper.GetFeedbackViewUrl(_licenseChecker.GetUserToken());
            RaisePropertyChanged(nameof(BrowserUri));

            // Stored so the view and OnCloseCommandExecute can tell being offline apart from
            // having a loaded feedback page.
            IsConnected = _specialWebHelper.IsNetworkAvailable();
            IsFeedbackVisible = true;
        }

        private void OnCloseCommandExecute()
        {
            // After a poor rating while online, Close yields No. The same rating while offline, or
            // closing before any rating, yields Cancel.
            MessageBoxResult dialogResult =
                       IsFeedbackVisible && IsConnected ?
                           MessageBoxResult.No :
                           MessageBoxResult.Cancel;

            if (!IsFeedbackVisible)
                Analytics.Send(AnalyticsEventsEnum.RatingDialog_Close_Success);

            RaiseCloseRequest(dialogResult);
        }

        private void RaiseCloseRequest(MessageBoxResult dialogResult)
        {
            CloseRequest?.Invoke(this, dialogResult);
        }
    }
}
