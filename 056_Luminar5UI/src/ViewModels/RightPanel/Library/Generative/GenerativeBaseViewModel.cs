/*
 * A base view model for a generative image panel that sends masked generation requests to a remote
 * API and applies the returned image to the current processor. On navigation it subscribes to
 * processor, render, export and cancel events, then loads a processor for the selected image. A
 * generated request goes to the API, and the returned URL is downloaded into a temporary JPEG that
 * is handed to the current processor. The temporary file is deleted once the processor raises
 * ImageZoomDataChanged. After each await, the processor GUID is checked again, so a result that
 * arrives after the processor has changed is dropped. Derived classes supply the panel view model,
 * the freemium feature type, how the processor is loaded and how the buttons are updated.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Files.Helpers;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Settings.Freemium;
using Common.Web.DataModels.EvderiaAccount;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.Web.Models;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Extensions.Generative;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Prism.Commands;
using Prism.Events;
using CancelGenerativeRequested = Common.Infrastructure.Events.TopToolbarEnabledEvents.CancelGenerativeRequested;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public abstract class GenerativeBaseViewModel : ObservableItem, INavigateAware
    {
        /// <summary>
        /// Applied as the HttpClient timeout for each result download, so a download that stalls
        /// past 60 seconds ends as a cancelled download.
        /// </summary>
        private const double TimeoutInSeconds = 60;
        private const string LogErrorGenerative = "Can`t generate image";
        /// <summary>
        /// Log text used with the error message when the API reports a failed result.
        /// </summary>
        private const string LogCommonErrorGenerative = "ShowError";

        protected const string EmptyMaskError = "Mask the area you want to erase.";
        private const string ConnectionError = "Can`t connect to the server. Check your internet connection and try again in a few minutes.";
        private const string ServiceOverloadedError = "Our generative API servers are overloaded at the moment, please try again later.";
        private const string TrialRateLimit = "Looks like you’ve run out of free generations for today. Get Luminar Neo now to continue generating results.";
        /// <summary>
        /// Used as the error's action title only when the freemium limit is exceeded, and run
        /// through Translate like the message.
        /// </summary>
        private const string BuyLink = "Buy <AppName>";

        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly IHttpClientFactory _httpClientFactory;

        private readonly IGenerativeProcessorCreator _processorStorage;
        private readonly IGenerativeApi _generativeApi;
        private readonly IPreviewManager _previewManager;
        private readonly MainContainer _mainContainer;
        private readonly GenerativeModelBase _generativeModel;
        private readonly IEventAggregator _eventAggregator;
        private readonly IGenerativeRenderManager _renderManager;
        private GenerativeImageViewModel _imageViewModel;
        /// <summary>
        /// Holds the request most recently sent to the API. It is set before the API call and
        /// cleared on both navigation events, and ShouldRegenerateLastRequest reports only whether
        /// it is set.
        /// </summary>
        protected RequestInput? _lastRequestInput;
        private double _availableWidth;
        private double _availableHeight;
        private bool _isImageVisible;
        private bool _isImageLoaded;
        private bool _isApplying;

        /// <summary>
        /// Path of the downloaded result that the processor is reading. CleanupTempFile deletes it
        /// and resets the field to null.
        /// </summary>
        private string _currentTempFilePath;
        private DelegateCommand _applyExtension;
        /// <summary>
        /// Replaced for every request, so OnGenerativeCancel reaches only the most recent API call.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Virtual so a derived panel can give its own wording for unknown and
        /// inappropriate-content errors.
        /// </summary>
        protected virtual string UnknownErorr => "Something went wrong. Try to reapply the mask.";
        protected virtual string InappropriateContentError => "Looks like the generated content is inappropriate. Adjust your mask and try again.";

        protected abstract FreemiumFeatures FreemiumType { get; }
        public abstract GenerativePanelViewModel GenerativePanelViewModel { get; }

        /// <summary>
        /// Created on first use. Its can-execute state is queried again whenever IsApplying
        /// changes, a response is applied or a state is restored.
        /// </summary>
        public DelegateCommand ApplyExtension => _applyExtension ?? (_applyExtension = new DelegateCommand(ApplyExtensionCommandExecute, ApplyExtensionCanExecute));

        public bool IsImageLoaded
        {
            get => _isImageLoaded;
            set { SetProperty(ref _isImageLoaded, value); }
        }

        public virtual bool IsBusy => IsApplying;

        public bool IsApplying
        {
            get => _isApplying;
            // Besides storing the value, pushes it to the panel view model and refreshes
            // ApplyExtension. Because IsBusy defaults to IsApplying, setting this to true disables
            // the command.
            set
            {
                SetProperty(ref _isApplying, value);
                RaisePropertyChanged(nameof(IsBusy));
                GenerativePanelViewModel?.SetIsApplying(_isApplying);
                ApplyExtension.RaiseCanExecuteChanged();
            }
        }

        public double AvailableWidth
        {
            get => _availableWidth;
            set { SetProperty(ref _availableWidth, value); }
        }

        public double AvailableHeight
        {
            get => _availableHeight;
            set { SetProperty(ref _availableHeight, value); }
        }

        public GenerativeImageViewModel ImageViewModel
        {
            get => _imageViewModel;
            set => SetProperty(ref _imageViewModel, value);
        }

        public bool IsImageVisible
        {
            get => _isImageVisible;
            set => SetProperty(ref _isImageVisible, value);
        }

        /// <summary>
        /// Copied into the render manager before each preview request. A derived panel can override
        /// it to change the fit scale.
        /// </summary>
        public virtual double FitToScreenScaleCoefficient => 1;

        public GenerativeBaseViewModel(
            IGenerativeProcessorCreator processorStorage,
            MainContainer mainContainer,
            GenerativeModelBase generativeModel,
            IEventAggregator eventAggregator,
            IGenerativeRenderManager renderManager,
            IGenerativeApi generativeApi,
            IPreviewManager previewManager,
            IGenerativeBrushViewModel generativeBrushViewModel,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IHttpClientFactory httpClientFactory)
        {
            _processorStorage = processorStorage;
            _mainContainer = mainContainer;
            _generativeModel = generativeModel;
            _eventAggregator = eventAggregator;
            _renderManager = renderManager;
            _previewManager = previewManager;
            _generativeApi = generativeApi;
            _isImageVisible = true;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            _httpClientFactory = httpClientFactory;
            // The image view model is created once per instance and starts with its mask shown.
            ImageViewModel = new GenerativeImageViewModel(_renderManager, eventAggregator, generativeBrushViewModel) { IsMaskVisible = true };
        }

        /// <summary>
        /// The handlers are subscribed before LoadProcessor runs, so a ProcessorLoaded or
        /// RenderInitialized raised during loading reaches them. IsImageLoaded and the last request
        /// are reset so nothing carries over from the previous visit.
        /// </summary>
        public virtual void OnNavigateTo()
        {
            _renderManager.RenderInitialized += OnRenderInitialized;
            _processorStorage.ProcessorLoaded += OnProcessorLoaded;

            _processorStorage.RequestGenerated += OnRequestGenerated;
            _processorStorage.StateRestored += OnStateRestored;
            _generativeModel.ExportComlpeted += OnExportComlpeted;

            IsImageLoaded = false;
            _generativeModel.ReferencedImage = _mainContainer.SelectedModel;
            _lastRequestInput = null;
            UpdateButtonsState();
            LoadProcessor(_mainContainer.SelectedModel);
            GenerativePanelViewModel.OnNavigateTo();
            SendAnalytics(AnalyticsEventsEnum.NeoPanel_OpenedGenerativeFillPanel);

            GenerativePanelViewModel.UpdateExecuteCommand += OnUpdateExecuteCommand;
            GenerativePanelViewModel.UpdateQuickCompareCommand();

            _eventAggregator.GetEvent<CancelGenerativeRequested>().Subscribe(OnGenerativeCancel);
            RaisePropertyChanged(nameof(IsBusy));
        }

        /// <summary>
        /// Sets the fit coefficient on the render manager first, so the preview model renders with
        /// this panel's scale.
        /// </summary>
        public void RequestPreview(IDAMImageModel imageModel)
        {
            _renderManager.FitToScreenScaleCoefficient = FitToScreenScaleCoefficient;
            var previewRequestModel = new GenerativePreviewImageModel(_renderManager, _previewManager);
            previewRequestModel.RequestPreview(imageModel);
        }

        /// <summary>
        /// The older form of the navigation call: the document handed in changes nothing.
        /// </summary>
        void INavigateAware.OnNavigateTo(IImageDocument document) => OnNavigateTo();

        /// <summary>
        /// Undoes OnNavigateTo: it detaches every handler added there, resets the image controls,
        /// cleans the current processor and deletes any pending temporary file.
        /// </summary>
        public virtual void OnNavigateFrom()
        {
            IsApplying = false;
            RaisePropertyChanged(nameof(IsBusy));

            _renderManager.RenderInitialized -= OnRenderInitialized;
            _processorStorage.ProcessorLoaded -= OnProcessorLoaded;
            _processorStorage.RequestGenerated -= OnRequestGenerated;
            _processorStorage.StateRestored -= OnStateRestored;
            _generativeModel.ExportComlpeted -= OnExportComlpeted;

            ImageViewModel.ResetControlSettings();
            _processorStorage.CleanCurrentProcessor();

            GenerativePanelViewModel.UpdateExecuteCommand -= OnUpdateExecuteCommand;
            GenerativePanelViewModel.OnNavigateFrom();
            _lastRequestInput = null;
            // With the reference dropped, a cancel request has nothing to cancel until the next
            // request creates a new source.
            _cancellationTokenSource = null;
            _eventAggregator.GetEvent<CancelGenerativeRequested>().Unsubscribe(OnGenerativeCancel);
            CleanupTempFile();
        }

        /// <summary>
        /// This event handler is async void, so any exception is caught and logged here instead of
        /// escaping to the caller's context.
        /// </summary>
        protected virtual async void OnRequestGenerated(RequestInput request)
        {
            try
            {
                await SendRequestToGenerative(request);
            }
            catch (Exception e)
            {
                CommonLog.Warning(LogErrorGenerative, e);
            }
        }

        protected virtual bool ShouldRegenerateLastRequest()
        {
            return _lastRequestInput.HasValue;
        }

        /// <summary>
        /// Captures the processor GUID, sends the request with a fresh cancellation token, and
        /// applies or reports the result only if the same processor is still current when the
        /// response arrives.
        /// </summary>
        private async Task SendRequestToGenerative(RequestInput request, bool isSecondRequest = false)
        {
            var currentProcessorGuid = _processorStorage.CurrentProcessor?.ProcessorGuid;
            if (currentProcessorGuid is null)
                return;

            if (currentProcessorGuid != _processorStorage.CurrentProcessor?.ProcessorGuid)
                return;

            _lastRequestInput = request;

            _cancellationTokenSource = new CancellationTokenSource();
            var generativeRequest = new GenApiRequest()
            {
                Image = request.Data,
                Mask = request.Mask,
                Promt = request.Prompt,
                FilterType = _generativeModel.GenerativeType,
            };

            var response = await _generativeApi.GetGenerativeResultAsync(generativeRequest, _cancellationTokenSource.Token);
            // When the response asks for a token, the same request is retried once with
            // isSecondRequest set to true, and this call returns without awaiting the retry. A
            // second such response is not retried again and falls through to normal result
            // handling.
            if (response.IsNeedRequestToken && !isSecondRequest)
            {
                SendRequestToGenerative(request, true).DontAwait(null);
                return;
            }

            // If the processor changed while the API call was running, the response belongs to an
            // image that is no longer shown, so it is dropped.
            var newProcessorGuid = _processorStorage.CurrentProcessor?.ProcessorGuid;
            if (currentProcessorGuid != newProcessorGuid)
                return;

            if (response.Result.Succeed)
            {
                // Only the first entry of the data array is applied. A successful result with null
                // data shows nothing and raises no error.
                if (response.Result.Model.Data != null)
                    await ApplyResultAsync(request, response.Result.Model.Data[0]);
            }
            else
            {
                CommonLog.Warning(LogCommonErrorGenerative, GetErrorText(response.Result.Error));
                ShowGenerativeError(response.Result.Error);
            }
        }

        /// <summary>
        /// Downloads the result to a temporary file, checks that the processor is still the same
        /// one, and then has the processor load the file at the requested size.
        /// </summary>
        private async Task ApplyResultAsync(RequestInput request, string response)
        {
            var tempDir = Path.GetTempPath();
            // Each download gets a unique name in the user's temp folder, in the form of a new
            // GUID followed by .jpg.
            var tempFileName = Path.Combine(tempDir, $"{Guid.NewGuid()}.jpg");
            try
            {
                // The request size is truncated to an integer and used for both sides, so a size
                // of 1024.0 gives a 1024 by 1024 target.
                var targetSize = new IntSize((int)request.Size, (int)request.Size);
                // The GUID is read before the download so that a processor switch during the
                // download can be detected afterwards.
                var processorGuid = _processorStorage.CurrentProcessor?.ProcessorGuid;
                var isFinished = (await DownloadAsync(response, tempFileName)).isFinished;

                if (!isFinished)
                {
                    CleanupTempFile();
                    return;
                }

                if (processorGuid != _processorStorage.CurrentProcessor?.ProcessorGuid)
                {
                    // The file was not yet recorded in _currentTempFilePath, so it is deleted
                    // directly here.
                    FileSystemHelper.DeleteFileIfExists(tempFileName);
                    return;
                }

                _currentTempFilePath = tempFileName;

                // The handler is attached before the response is applied so it catches the
                // resulting zoom change. It then detaches itself and deletes the file.
                _processorStorage.ImageZoomDataChanged += OnGeneratedResponseApplied;
                _processorStorage.CurrentProcessor.ApplyGeneratedResponseByPath(tempFileName, targetSize);

                if (_freemiumFeatureHelper.IsFreemium)
                {
                    // An attempt is counted only in freemium mode and only for a selected image
                    // that is not a tutorial. With no selected model, the default of true means no
                    // attempt is counted.
                    var isImageTutorial = _mainContainer.SelectedModel?.IsImageTutorial ?? true;
                    if (!isImageTutorial)
                        ChangeFreemiumAttemptsCount();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Generative.ApplyResultAsync exception: {ex.Message}");
                CleanupTempFile();
            }
        }


        /// <summary>
        /// Returns true with status OK only when the body was fully written to savePath. A non-OK
        /// status returns false with that status. A timeout surfaces as TaskCanceledException and
        /// returns false with status 0. Other exceptions propagate to ApplyResultAsync, which logs
        /// them.
        /// </summary>
        private async Task<(bool isFinished, HttpStatusCode statusCode)> DownloadAsync(string url, string savePath)
        {
            try
            {
                var httpClient = _httpClientFactory.CreateClient();
                // The timeout must be set before the client sends its first request, because
                // HttpClient rejects changes after that point.
                httpClient.Timeout = TimeSpan.FromSeconds(TimeoutInSeconds);

                using (var response = await httpClient.GetAsync(url).ConfigureAwait(false))
                {
                    var statusCode = response.StatusCode;
                    if (statusCode != HttpStatusCode.OK)
                    {
                        Log.Error($"Failed to download image: status code is {statusCode}");
                        return (false, statusCode);
                    }

                    // FileMode.Create overwrites any existing file. The stream is opened for
                    // asynchronous I/O with an 8192-byte buffer to match CopyToAsync.
                    using (var file = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                    {
                        await response.Content.CopyToAsync(file).ConfigureAwait(false);
                        await file.FlushAsync().ConfigureAwait(false);
                    }

                    return (true, statusCode);
                }
            }
            catch (TaskCanceledException)
            {
                return (false, default);
            }
        }

        private void ChangeFreemiumAttemptsCount()
        {
            _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumType);
        }

        /// <summary>
        /// NoError shows nothing. Every other error shows its translated message, plus the Buy
        /// action title only for the freemium limit.
        /// </summary>
        protected virtual void ShowGenerativeError(GenerativeErrorType error)
        {
            if (error != GenerativeErrorType.NoError)
            {
                var errorText = GetErrorText(error);
                var actionTitle = error == GenerativeErrorType.FreemiumLimitIsExceeded ? BuyLink : string.Empty;
                GenerativePanelViewModel.ShowError(errorText.Translate(), actionTitle.Translate());
                GenerativePanelViewModel.UpdateQuickCompareCommand();
            }
        }

        private string GetErrorText(GenerativeErrorType error)
        {
            // Error values not listed here map to an empty message.
            return error switch
            {
                GenerativeErrorType.UnknownError => UnknownErorr,
                GenerativeErrorType.ConnectionError => ConnectionError,
                GenerativeErrorType.InappropriateContentError => InappropriateContentError,
                GenerativeErrorType.ServiceOverLoadedError => ServiceOverloadedError,
                GenerativeErrorType.FreemiumLimitIsExceeded => TrialRateLimit,
                _ => string.Empty
            };
        }

        /// <summary>
        /// Works as a one-shot handler: it detaches itself, so only the first zoom change after an
        /// applied response refreshes the commands and deletes the temporary file.
        /// </summary>
        protected virtual void OnGeneratedResponseApplied(GenerativeData data)
        {
            _processorStorage.ImageZoomDataChanged -= OnGeneratedResponseApplied;
            ApplyExtension.RaiseCanExecuteChanged();
            GenerativePanelViewModel.UpdateQuickCompareCommand();
            CleanupTempFile();
        }

        protected abstract void OnUpdateExecuteCommand();
        protected abstract void UpdateButtonsState();
        protected abstract void LoadProcessor(IDAMImageModel image);

        /// <summary>
        /// A false result leaves IsImageLoaded at the false value set on navigation.
        /// </summary>
        protected virtual void OnProcessorLoaded(bool isLoaded)
        {
            if (isLoaded)
            {
                IsImageLoaded = true;
                ImageViewModel.SetImageLoaded();
            }
        }

        protected virtual void OnStateRestored(OutState state)
        {
            GenerativePanelViewModel.UpdateQuickCompareCommand();
            ApplyExtension.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Deletes only the recorded path and then clears it, so a second call does nothing.
        /// </summary>
        private void CleanupTempFile()
        {
            if (!string.IsNullOrEmpty(_currentTempFilePath))
            {
                FileSystemHelper.DeleteFileIfExists(_currentTempFilePath);
                _currentTempFilePath = null;
            }
        }

        private void OnRenderInitialized()
        {
            // Runs once rendering is ready, because the control settings come from the panel view
            // model and the rendered image.
            ImageViewModel.LoadControl(GenerativePanelViewModel.CreateControlSettings());
        }

        private bool ApplyExtensionCanExecute()
        {
            // Applying requires a processor that has moved away from its initial state, and no
            // export or other busy work in progress.
            var canExecute = _processorStorage.CurrentProcessor is not null &&
                !_processorStorage.CurrentProcessor.IsInInitialState() &&
                !IsBusy;
            return canExecute;
        }

        private void ApplyExtensionCommandExecute()
        {
            // IsApplying stays true until the generative model raises ExportComlpeted. This keeps
            // the command disabled while the export runs.
            IsApplying = true;
            _generativeModel.Export();
            SendAnalytics(AnalyticsEventsEnum.NeoPanel_ExportedGenerativeFill);
        }

        private void OnExportComlpeted(object sender, EventArgs e)
        {
            IsApplying = false;
        }

        protected void SendAnalytics(AnalyticsEventsEnum analyticsEventEnum)
        {
            GenerativePanelViewModel.SendAnalytics(analyticsEventEnum);
        }

        private void OnGenerativeCancel()
        {
            // Cancels only the token passed to the API call. The result download does not use this
            // token.
            _cancellationTokenSource?.Cancel();
        }
    }
}
