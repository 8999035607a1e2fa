/*
 * Drives the generative expand tool: the user sets four expand margins around the image, and the
 * expand command either replays the last request (with a fresh prompt if it changed) or asks the
 * model to expand using the current pixel size, margins and a prompt cut to 256 characters. On
 * entering the tool it subscribes to the history manager's ExpandChanged and starts local history;
 * on leaving it unsubscribes, finishes that history and cancels any processor load still running.
 * Margin resizes and applied results are pushed to the history manager, and OnExpandChanged and
 * OnStateRestored copy the stored size, margins and prompt back. The IsExpanding flag drives busy
 * state, the panel, the history manager and which commands can run.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Managers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics.Special;
using Common.Web.DataModels.EvderiaAccount;
using Common.ImageProcessing.Primitives;
using Common.MVVM;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Generative;
using Prism.Commands;
using Prism.Events;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Web.Licensing;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public class GenerativeExpandViewModel : GenerativeBaseViewModel
    {
        private readonly IImageComposerStorage _imageComposerStorage;
        private readonly MainContainer _mainContainer;
        private readonly IGenerativeProcessorCreator _processorStorage;
        private readonly IEventAggregator _eventAggregator;
        private readonly IGenerativeRenderManager _renderManager;
        private readonly GenExpandHistoryManager _historyManager;
        private readonly IDispatcher _dispatcher;
        private readonly GenerativeExpandModel _generativeModel;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        
        /// <summary>
        /// Replaced on every LoadProcessor call after the previous source is cancelled, and
        /// cancelled again in OnNavigateFrom, so only the latest processor creation keeps a live
        /// token.
        /// </summary>
        private CancellationTokenSource _processorLoadingCancellationToken;
        private DelegateCommand _expandCommand;
        private DelegateCommand _resizeStartedCommand;
        private DelegateCommand _resizeCompletedCommand;
        private double _expandLeft;
        private double _expandTop;
        private double _expandRight;
        private double _expandBottom;
        private bool _isExpanding;
        /// <summary>
        /// Pixel size captured when the processor finishes loading. It stays IntSize.Empty until
        /// then and after leaving the tool, and while it is empty IsImageSizeChanged returns false.
        /// </summary>
        private IntSize _initialImageSize;
        private Rect _expandControlRect;
        /// <summary>
        /// The last size, margins and prompt reported by the history manager; OnStateRestored
        /// writes them back to the render manager, the margin properties and the prompt.
        /// </summary>
        private IntSize _currentSize;
        private Thickness _currentExpand;
        private string _currentPrompt = string.Empty;

        private readonly GenXpandPanelViewModel qm;

        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.OutpaintPro;
       
        protected override string UnknownErorr => "Something went wrong. Try to change your request.";
        
        protected override string InappropriateContentError => "Looks like the generated content is inappropriate. Adjust your request and try again.";

        public override GenXpandPanelViewModel GenerativePanelViewModel => qm;

        public DelegateCommand EraseCommand =>
            _expandCommand ??= new DelegateCommand(ExpandCommandExecute, CanExpand);

        public DelegateCommand ResizeStartedCommand => 
            _resizeStartedCommand ??= new DelegateCommand(OnResizeStartedExecute);

        public DelegateCommand ResizeCompletedCommand =>
            _resizeCompletedCommand ??= new DelegateCommand(OnResizeCompletedExecute);

        public override double FitToScreenScaleCoefficient => 1.52;
        
        public override bool IsBusy => IsExpanding || base.IsBusy;

        public bool IsExpanding
        {
            get => _isExpanding;
            // The lines after SetProperty run on every write, even when the value is unchanged, so
            // IsBusy, the panel, the history manager and ApplyExtension always get the current
            // flag.
            set
            {
                SetProperty(ref _isExpanding, value);
                RaisePropertyChanged(nameof(IsBusy));
                GenerativePanelViewModel?.SetIsRemoving(_isExpanding);
                _historyManager.SetIsBusy(_isExpanding);
                ApplyExtension.RaiseCanExecuteChanged();
            }
        }

        public double ExpandLeft
        {
            get => _expandLeft;
            set => SetProperty(ref _expandLeft, value);
        }

        public double ExpandTop
        {
            get => _expandTop;
            set => SetProperty(ref _expandTop, value);
        }

        public double ExpandRight
        {
            get => _expandRight;
            set => SetProperty(ref _expandRight, value);
        }

        public double ExpandBottom
        {
            get => _expandBottom;
            set => SetProperty(ref _expandBottom, value);
        }

        public Rect ExpandControlRect
        {
            get => _expandControlRect;
            set => SetProperty(ref _expandControlRect, value);
        }

        /// <summary>
        /// True while no request is running and either a margin is positive or the image pixel size
        /// differs from the size captured at load, for example after an earlier expand was applied.
        /// </summary>
        public bool IsChanged => CanExpand() && !IsExpanding;

        public GenerativeExpandViewModel(IGenerativeProcessorCreator processorStorage,
            IImageComposerStorage imageComposerStorage, MainContainer mainContainer, IDispatcher dispatcher,
            GenerativeExpandModel generativeExpandModel, IEventAggregator eventAggregator,
            IGenerativeRenderManager renderManager, GenExpandHistoryManager historyManager, IGenerativeApi generativeApi,
            IPreviewManager previewManager, IGenerativeBrushViewModel generativeBrushViewModel,
            IDescriptionInfoProvider descriptionInfoProvider, IAnalyticsHelper analyticsHelper,
            IOnlineUrls onlineUrls, IFreemiumFeatureHelper freemiumFeatureHelper, IHttpClientFactory httpClientFactory)
            : base(processorStorage, mainContainer, generativeExpandModel, eventAggregator,
                renderManager, generativeApi, previewManager, generativeBrushViewModel, freemiumFeatureHelper, httpClientFactory)
        {
            _processorStorage = processorStorage;
            _imageComposerStorage = imageComposerStorage;
            _mainContainer = mainContainer;
            _generativeModel = generativeExpandModel;
            _eventAggregator = eventAggregator;
            _renderManager = renderManager;
            _historyManager = historyManager;
            _dispatcher = dispatcher;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            qm = new GenXpandPanelViewModel(processorStorage, mainContainer, eventAggregator, renderManager,
                generativeBrushViewModel, descriptionInfoProvider, analyticsHelper, dispatcher, onlineUrls, freemiumFeatureHelper);
        }

        /// <summary>
        /// Margins and IsExpanding are cleared first. The handler is subscribed before local
        /// history starts, so it is already attached for any change the history reports from then
        /// on.
        /// </summary>
        public override void OnNavigateTo()
        {
            ExpandLeft = 0;
            ExpandTop = 0;
            ExpandRight = 0;
            ExpandBottom = 0;
            IsExpanding = false;
            
            _historyManager.ExpandChanged += OnExpandChanged;
            _historyManager.StartLocalHistory();
            
            UpdateButtonIsChanged();
            GenerativePanelViewModel?.UpdateUndoRedo();
            base.OnNavigateTo();
        }

        public override void OnNavigateFrom()
        {
            ExpandLeft = 0;
            ExpandTop = 0;
            ExpandRight = 0;
            ExpandBottom = 0;

            IsExpanding = false;
            base.OnNavigateFrom();
            
            // Unsubscribing here pairs with the subscription in OnNavigateTo, so repeated visits
            // never attach the handler more than once.
            _historyManager.ExpandChanged -= OnExpandChanged;
            _historyManager.FinishLocalHistory();
            
            _processorLoadingCancellationToken?.Cancel();
            // Clearing the captured size makes IsImageSizeChanged return false until the next
            // processor load sets it again.
            _initialImageSize = IntSize.Empty;
            RaisePropertyChanged(nameof(IsChanged));
            _currentPrompt = string.Empty;
        }

        /// <summary>
        /// A null image is ignored. Creation runs on the thread pool and is not awaited here; the
        /// loaded state arrives later through OnProcessorLoaded.
        /// </summary>
        protected override void LoadProcessor(IDAMImageModel image)
        {
            if (image == null) return;
            RequestPreview(image);

            _processorLoadingCancellationToken?.Cancel();
            _processorLoadingCancellationToken = new CancellationTokenSource();
            var loadingToken = _processorLoadingCancellationToken.Token;

            Task.Run(() => _processorStorage.CreateGenExpandProcessor(image, _eventAggregator, loadingToken));
        }

        /// <summary>
        /// After a generated result is applied, the render is rebuilt at the processor's new canvas
        /// size, the margins go back to zero, and the size and prompt are recorded as one undo
        /// step. _currentPrompt is updated last, so it holds the prompt behind the result now on
        /// screen.
        /// </summary>
        protected override void OnGeneratedResponseApplied(GenerativeData data)
        {
            base.OnGeneratedResponseApplied(data);
            
            var size = _processorStorage.CurrentProcessor.GetCanvasSize();
            _renderManager.InitRender(size);

            ExpandLeft = ExpandRight = ExpandTop = ExpandBottom = 0;
            IsExpanding = false;
            _historyManager.AddExpandOperationToUndoRedo(size, GetPromptText());
            
            RaisePropertyChanged(nameof(IsChanged));
            GenerativePanelViewModel?.UpdateUndoRedo();
            _currentPrompt = GetPromptText();
        }

        /// <summary>
        /// Errors are shown only while an expand request is running. Otherwise they are ignored and
        /// the busy state is left unchanged.
        /// </summary>
        protected override void ShowGenerativeError(GenerativeErrorType error)
        {
            if (IsExpanding)
            {
                IsExpanding = false;
                UpdateButtonIsChanged();
                base.ShowGenerativeError(error);
            }
        }

        /// <summary>
        /// When loading fails, the method returns before the base handler runs and before the
        /// initial size is captured.
        /// </summary>
        protected override void OnProcessorLoaded(bool isLoaded)
        {
            if (!isLoaded) return;
            base.OnProcessorLoaded(isLoaded);
            _initialImageSize = ImageViewModel.ZoomImageViewModel?.ImageStateInfo?.ImagePixelSize ?? IntSize.Empty;
            EraseCommand?.RaiseCanExecuteChanged();
            GenerativePanelViewModel.SetIsChanged(IsChanged && IsImageLoaded);
        }

        private void OnResizeStartedExecute()
        {
            GenerativePanelViewModel?.CloseErrorCommand?.Execute();
        }

        /// <summary>
        /// Clearing _lastRequestInput makes the next apply send a new request instead of replaying
        /// the old one. The new margins are then recorded as an undo step.
        /// </summary>
        private void OnResizeCompletedExecute()
        {
            _lastRequestInput = null;
            _historyManager.AddResizeExpandOperationToUndoRedo(new Thickness(ExpandLeft, ExpandTop, ExpandRight, ExpandBottom));
            
            UpdateButtonsState();
            GenerativePanelViewModel?.UpdateUndoRedo();
            UpdateButtonIsChanged();
        }
        
        /// <summary>
        /// Left empty on purpose so the expand control rectangle keeps its value.
        /// </summary>
        protected override void OnUpdateExecuteCommand()
        {
            // Prevent resetting controlRect for ExpandTools
        }

        protected override void UpdateButtonsState()
        {
            EraseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A replay is allowed only when the base agrees and all four margins are zero or less,
        /// because a positive margin calls for a new expand request.
        /// </summary>
        protected override bool ShouldRegenerateLastRequest()
        {
            return base.ShouldRegenerateLastRequest() && !IsExpandChanged();
        }

        /// <summary>
        /// True only when a last request exists, its prompt is not null, and that prompt differs
        /// from the panel text. A missing request or a null prompt makes the comparison null, which
        /// is not false, so the result is false.
        /// </summary>
        private bool IsPromptChanged()
        {
            return _lastRequestInput?.Prompt?.Equals(GenerativePanelViewModel?.PromptViewModel.PromptText) == false;
        }

        private bool CanExpand()
        {
            return IsExpandChanged() || IsImageSizeChanged();
        }

        /// <summary>
        /// The current size is nullable. When the zoom state is missing, null compared with a
        /// captured size counts as changed. Example: captured 4000x3000, current 4800x3000 gives
        /// true.
        /// </summary>
        private bool IsImageSizeChanged()
        {
            var currentSize = ImageViewModel.ZoomImageViewModel?.ImageStateInfo?.ImagePixelSize;
            return !_initialImageSize.IsEmpty && currentSize != _initialImageSize;
        }

        /// <summary>
        /// The upgrade prompt appears only when the user is on freemium, has no attempts left, and
        /// the selected model is known not to be a tutorial. A null SelectedModel skips this check.
        /// IsExpanding is set before the error is closed, so the panel is already busy.
        /// </summary>
        private void ExpandCommandExecute()
        {
            if (_freemiumFeatureHelper.IsFreemium && _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType) <= 0 &&
                _mainContainer.SelectedModel?.IsImageTutorial == false)
            {
                _freemiumFeatureHelper.ShowUpgrade();
                return;
            }

            IsExpanding = true;
            UpdateButtonIsChanged();
            GenerativePanelViewModel.CloseErrorCommand.Execute();

            if (ShouldRegenerateLastRequest())
            {
                if (IsPromptChanged())
                {
                    // Keeps the data, mask, size and validity of the previous request and swaps in
                    // only the new prompt.
                    _lastRequestInput = new RequestInput(_lastRequestInput.Value.Data, _lastRequestInput.Value.Mask, 
                        GetPromptText(), _lastRequestInput.Value.Size, _lastRequestInput.Value.IsValid);
                }

                OnRequestGenerated(_lastRequestInput.Value);
            }
            else
            {
                var size = ImageViewModel.ZoomImageViewModel.ImageStateInfo.ImagePixelSize;
                var expand = new Thickness { Left = ExpandLeft, Top = ExpandTop, Right = ExpandRight, Bottom = ExpandBottom };
                var prompt = GetPromptText();
                // Stores the pre-expand state with the prompt that produced it (_currentPrompt),
                // not the new prompt, so an undo restores matching text.
                _historyManager.StoreCurrentExpandState(size, _currentPrompt);
                _generativeModel.Expand(size, expand, prompt);
            }
            
            UpdateButtonIsChanged();
            SendAnalytics(AnalyticsEventsEnum.GenExpand_Apply);
        }

        /// <summary>
        /// A missing prompt becomes empty. Example: a 300-character prompt is cut to its first 256
        /// characters; 256 or fewer pass through unchanged.
        /// </summary>
        private string GetPromptText()
        {
            string prompText = GenerativePanelViewModel.PromptViewModel.PromptText ?? string.Empty;
            if (prompText.Length > 256)
                prompText = prompText.Substring(0, 256);
            return prompText;
        }

        /// <summary>
        /// Margins are copied onto the bound properties through the dispatcher only when the
        /// reported size is empty; otherwise they are only stored. A null prompt keeps the previous
        /// _currentPrompt.
        /// </summary>
        private void OnExpandChanged(Thickness expand, IntSize size, string prompt)
        {
            if (size.IsEmpty)
            {
                _dispatcher.Invoke(() =>
                {
                    ExpandLeft = expand.Left;
                    ExpandTop = expand.Top;
                    ExpandRight = expand.Right;
                    ExpandBottom = expand.Bottom;
                });
            }

            _currentSize = size;
            _currentExpand = expand;
            if (prompt != null)
                _currentPrompt = prompt;

            GenerativePanelViewModel?.UpdateUndoRedo();
            GenerativePanelViewModel?.UpdateButtonsState();
            UpdateButtonIsChanged();
            UpdateButtonsState();
        }

        /// <summary>
        /// Only positive margins count, so zero or negative values on all sides give false.
        /// </summary>
        private bool IsExpandChanged()
        {
            return ExpandLeft > 0 || ExpandRight > 0 || ExpandTop > 0 || ExpandBottom > 0;
        }

        /// <summary>
        /// The render is set up at the stored size before the base restore runs. The prompt text is
        /// written back after it, on the dispatcher.
        /// </summary>
        protected override void OnStateRestored(OutState state)
        {
            if (!_currentSize.IsEmpty)
            {
                _renderManager.InitRender(_currentSize);
                _dispatcher.Invoke(() =>
                {
                    ExpandLeft = _currentExpand.Left;
                    ExpandTop = _currentExpand.Top;
                    ExpandRight = _currentExpand.Right;
                    ExpandBottom = _currentExpand.Bottom;
                });
            }
            base.OnStateRestored(state);
            _dispatcher.Invoke(() => GenerativePanelViewModel.PromptViewModel.PromptText = _currentPrompt);
        }

        /// <summary>
        /// The panel's changed flag also requires a loaded image, so it can be false while
        /// IsChanged is true.
        /// </summary>
        private void UpdateButtonIsChanged()
        {
            RaisePropertyChanged(nameof(IsChanged));
            GenerativePanelViewModel.SetIsChanged(IsChanged && IsImageLoaded);
        }
    }
}
