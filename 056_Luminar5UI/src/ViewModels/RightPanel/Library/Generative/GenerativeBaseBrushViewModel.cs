/*
 * Runs the erase flow for a generative brush tool. It loads a GenErase processor for the chosen
 * image, turns the Erase button into a request, and tracks the IsRemoving state until a result or
 * an error arrives. IsRemoving is the shared hub: setting it refreshes IsBusy, informs the panel
 * and the erase model, and re-queries the apply command. Navigating to the view hooks the panel's
 * StartDraw event, which clears the cached last request. Navigating away unloads the model and
 * unhooks that event. Erase either replays the cached request or asks the panel to start a new
 * one.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Localizer.Helpers;
using Common.MVVM.Helper;
using Common.Settings.Freemium;
using Common.Web.DataModels.EvderiaAccount;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Generative;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar5.UI.Models.Modes.GenErase;
using Prism.Commands;
using Prism.Events;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public abstract class GenerativeBaseBrushViewModel : GenerativeBaseViewModel
    {
        private readonly GenEraseModel _eraseModel;
        private readonly IGenerativeProcessorCreator _processorStorage;
        private readonly IImageComposerStorage _imageComposerStorage;
        private readonly MainContainer _mainContainer;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Source for the current processor load. It is replaced on each load, so an earlier load
        /// that is still running sees its token cancelled.
        /// </summary>
        private CancellationTokenSource _currentCancellationToken;
        private DelegateCommand _eraseCommand;
        private bool _isRemoving;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;

        /// <summary>
        /// A new command object is built each time this property is read.
        /// </summary>
        public ICommand MouseWheelCommand =>
            new DelegateCommand<MouseWheelEventArgs>(ChangeBrushSize);


        /// <summary>
        /// Created on first read and then reused, so RaiseCanExecuteChanged reaches the same
        /// instance that is bound to the button.
        /// </summary>
        public DelegateCommand EraseCommand =>
            _eraseCommand ??= new DelegateCommand(EraseCommandExecute, EraseCommandCanExecute);
        public GenerativeBaseBrushViewModel(
            IGenerativeProcessorCreator processorStorage, 
            IImageComposerStorage imageComposerStorage, 
            MainContainer mainContainer,
            GenerativeModelBase generativeModel, 
            IEventAggregator eventAggregator, 
            IGenerativeRenderManager renderManager, IGenerativeApi generativeApi, 
            IPreviewManager previewManager,
            GenEraseModel eraseModel,
            IGenerativeBrushViewModel generativeBrushViewModel,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IHttpClientFactory httpClientFactory) : base(processorStorage, 
            mainContainer, 
            generativeModel, 
            eventAggregator, 
            renderManager, 
            generativeApi, 
            previewManager, 
            generativeBrushViewModel,
            freemiumFeatureHelper,
            httpClientFactory)
        {
            _processorStorage = processorStorage;
            _imageComposerStorage = imageComposerStorage;
            _mainContainer = mainContainer;
            _eventAggregator = eventAggregator;
            _eraseModel = eraseModel;
            _freemiumFeatureHelper = freemiumFeatureHelper;
        }

        /// <summary>
        /// True from the moment Erase runs until a result is applied, an error is shown, an empty
        /// mask is found, or the view is left.
        /// </summary>
        public bool IsRemoving
        {
            get => _isRemoving;
            set
            {
                // The side effects below run on every assignment, even when the value does not
                // change.
                SetProperty(ref _isRemoving,value);
                // IsBusy is computed from IsRemoving, so bindings to IsBusy must be notified
                // separately.
                RaisePropertyChanged(nameof(IsBusy));
                GenerativePanelViewModel?.SetIsRemoving(_isRemoving);
                _eraseModel.SetIsBusy(_isRemoving);
                ApplyExtension.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Busy while an erase is in flight or when the base reports busy; this also disables Erase
        /// through EraseCommandCanExecute.
        /// </summary>
        public override bool IsBusy => IsRemoving || base.IsBusy;

        public override GenerativeBrushPanelViewModel GenerativePanelViewModel { get; }

        public override void OnNavigateTo()
        {
            base.OnNavigateTo();
            // Starting a new stroke drops the cached request, so the next Erase builds a fresh one
            // instead of replaying old input.
            GenerativePanelViewModel.StartDraw += GenerativePanelViewModelOnStartDraw;
        }
       
        public override void OnNavigateFrom()
        {
            _eraseModel.OnNavigateFrom();
            _eraseModel.UnLoadModel();
            GenerativePanelViewModel.StartDraw -= GenerativePanelViewModelOnStartDraw;
            base.OnNavigateFrom();
            // Cleared last, after the model is unloaded and the base has run, so the next visit
            // starts with no erase in flight.
            IsRemoving = false;
        }

        protected override void OnUpdateExecuteCommand()
        {
            EraseCommand.RaiseCanExecuteChanged();
        }
      
        protected override void UpdateButtonsState()
        {
            GenerativePanelViewModel.UpdateResetSelectionCommand();
            EraseCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Applying a generated result ends the erase and records it as one history step in the
        /// erase model.
        /// </summary>
        protected override void OnGeneratedResponseApplied(GenerativeData data)
        {
            base.OnGeneratedResponseApplied(data);
            IsRemoving = false;
            _eraseModel.AddEraseOperationToHistory();
        }

       

        /// <summary>
        /// A null image is ignored, and any earlier load keeps running.
        /// </summary>
        protected override void LoadProcessor(IDAMImageModel image)
        {
            if(image == null)
                return;
            RequestPreview(image);
            
            // Cancelling before replacing the source means only the newest image's load keeps a
            // live token.
            _currentCancellationToken?.Cancel();
            _currentCancellationToken = new CancellationTokenSource();
            var loadingToken = _currentCancellationToken.Token;

            // Runs on the thread pool and is not awaited, so this method returns before the
            // processor exists.
            _ = Task.Run(() =>  _processorStorage.CreateGenEraseProcessor(image, _eventAggregator, loadingToken));
        }

       

        protected override void OnProcessorLoaded(bool isLoaded)
        {
            // A failed load is ignored here. On success, the model is loaded before the base
            // handler and the hotspot are run.
            if (isLoaded)
            {
                _eraseModel.LoadModel();
                base.OnProcessorLoaded(isLoaded);
                GenerativePanelViewModel.SetHotspot();
                // The remove drawing mode is set only when the current processor is a GenErase
                // processor.
                if (_processorStorage.CurrentProcessor is IGenEraseProcessor processor)
                    processor.SetDrawingMode(BrushModesEnum.Remove);
            }
        }

        protected override async void OnRequestGenerated(RequestInput request)
        {
            // An invalid request during an erase stops here, after IsMaskEmpty has already reset
            // the state and shown the error.
            if (IsMaskEmpty(request))
                return;

            base.OnRequestGenerated(request);
            GenerativePanelViewModel.SetLastBrushMode();
            await Task.CompletedTask;
        }

        private void GenerativePanelViewModelOnStartDraw()
        {
            _lastRequestInput = null;
        }

        private bool IsMaskEmpty(RequestInput request)
        {
            // The mask counts as empty only while an erase is in flight; an invalid request at any
            // other time passes on to the base.
            var isMaskEmpty = !request.IsValid && IsRemoving;
            if (isMaskEmpty)
            {
                IsRemoving = false;
                GenerativePanelViewModel.ShowError(EmptyMaskError.Translate(), null);
                GenerativePanelViewModel.UpdateQuickCompareCommand();
            }
            return isMaskEmpty;

        }

        

        /// <summary>
        /// Errors are shown only while an erase is in flight, and at any other time they are
        /// dropped. IsRemoving is cleared before the base shows the message.
        /// </summary>
        protected override void ShowGenerativeError(GenerativeErrorType error)
        {
            if (IsRemoving)
            {
                IsRemoving = false;
                base.ShowGenerativeError(error);
            }
        }

        protected override void OnStateRestored(OutState state)
        {
            // The cached request is cleared before the base restores the state, so a replay cannot
            // use input from before the restore.
            _lastRequestInput = null;
            base.OnStateRestored(state);
        }

        /// <summary>
        /// Subclasses can override this. Here the panel is asked to erase with an empty string
        /// argument.
        /// </summary>
        protected virtual void ExecuteErase()
        {
            GenerativePanelViewModel.ExecuteErase(string.Empty);
        }

        protected virtual void EraseCommandExecute()
        {
            
            // Blocks only freemium users who have zero or fewer attempts left for FreemiumType.
            if (_freemiumFeatureHelper.IsFreemium && _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType) <= 0)
            {
                // Tutorial images skip the upgrade prompt. When no model is selected the
                // comparison is also false, so the erase goes ahead.
                if (_mainContainer.SelectedModel?.IsImageTutorial == false)
                {
                    _freemiumFeatureHelper.ShowUpgrade();
                    return;
                }
            }

            // Set before the request starts, so the button disables at once and a quick error path
            // can clear it again.
            IsRemoving = true;
            GenerativePanelViewModel.CloseErrorCommand.Execute();
            // The cached request is replayed when allowed; otherwise the panel builds a new one.
            if (ShouldRegenerateLastRequest())
            {
                OnRequestGenerated(_lastRequestInput.Value);
            }
            else
            {
                ExecuteErase();
            }
        }

        private bool EraseCommandCanExecute()
        {
            // Requires a mask on the panel and no erase or other work in flight.
            return GenerativePanelViewModel.IsMaskExist() && !IsBusy;
        }

        private void ChangeBrushSize(MouseWheelEventArgs mouseWheelEventArgs)
        {
            if (InputCaptureHelper.IsShiftKeyPressed())
            {
                // Shift plus the wheel resizes the brush. Integer division turns a standard notch
                // of 120 into a size step of 12 and -120 into -12, while deltas smaller than 10 in
                // size give 0.
                _eraseModel.SizeChangeWithDelta(mouseWheelEventArgs.Delta / 10);
            }
        }
    }
}
