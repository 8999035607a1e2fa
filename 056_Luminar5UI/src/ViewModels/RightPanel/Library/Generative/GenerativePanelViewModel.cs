/*
 * Shared base for the generative editing panels. Subclasses supply the filter type, the freemium
 * feature, control settings and tips, while this class owns the preview image, zoom menu, quick
 * compare, undo/redo, the error banner and once-per-visit analytics. The constructor builds the
 * image view model and an image settings model whose scale callbacks feed the zoom menu, and the
 * zoom menu's Zoom event feeds that settings model back. OnNavigateTo attaches freemium, history
 * and global quick-compare handlers; OnNavigateFrom detaches the first two, resets control
 * settings and clears the error and the analytics record, so the two calls are expected to
 * alternate.
 */
namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    using System;
    using System.Collections.Generic;
    using Common.Core.Interfaces;
    using Common.Core.Interfaces.ImageView;
    using Common.Infrastructure.Common.Extensions;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Events.LicenseEvents;
    using Common.Infrastructure.Events.WebEvents;
    using Common.Infrastructure.Interfaces;
    using Common.Infrastructure.Interfaces.Base.Commands;
    using Common.Infrastructure.Interfaces.Filters;
    using Common.Infrastructure.Logics;
    using Common.Infrastructure.Logics.Special;
    using Common.Infrastructure.Mediators;
    using Common.Infrastructure.Mediators.Base;
    using Common.Localizer.Helpers;
    using Common.MVVM;
    using Common.Settings.Freemium;
    using Common.Web.Interfaces;
    using Luminar.DAM.Core.Containers;
    using Luminar.DAM.Core.Interfaces;
    using Luminar.DAM.Core.Mediators;
    using Luminar.UI.Interfaces;
    using Luminar.UI.Models;
    using Luminar.UI.ViewModels;
    using Prism.Commands;
    using Prism.Events;

    public abstract class GenerativePanelViewModel : ObservableItem
    {
        /// <summary>
        /// Raised by UpdateButtonsState; listeners use it to refresh whatever execute command they
        /// hold.
        /// </summary>
        public event Action UpdateExecuteCommand;

        public abstract FilterType GenerativeType { get; }

        /// <summary>
        /// Prompt length limit; GenerativePromptViewModel reuses it for its counter and for
        /// splitting the prompt into in-limit and over-limit runs.
        /// </summary>
        public const int MaxSymbolsCount = 256;

        private DelegateCommand _redoCommand;
        private DelegateCommand _undoCommand;
        private DelegateCommand _closeErrorCommand;
        private DelegateCommand _infoButtonCommand;

        private readonly IGenerativeProcessorCreator _processorStorage;
        private readonly MainContainer _mainContainer;
        private readonly IGenerativeRenderManager _renderManager;
        private readonly IAnalyticsHelper _analyticsHelper;
        private readonly IEventAggregator _eventAggregator;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;

        /// <summary>
        /// History mediator taken from the shared command mediator container; its Undo and Redo
        /// entries back this panel's undo and redo commands and carry the analytics subscriptions
        /// added on navigation.
        /// </summary>
        private readonly DAMHistoryCommandManager _historyCommands;

        /// <summary>
        /// Handles zoom and quick compare on the rendered image; its scale callbacks are wired to
        /// the zoom menu in the constructor.
        /// </summary>
        private readonly GenEraseImageSettingsModel _imageSettingsModel;

        private GenerativeImageViewModel _imageViewModel;
        private GenerativeTipsViewModel _generativeTipsViewModel;

        private double _availableWidth;

        private double _availableHeight;

        private bool _isImageVisible;

        private bool _isControlInit;

        private string _errorText;

        private string _linkText;

        private IDescriptionInfo _descriptionInfo;

        private DelegateCommand<bool?> _quickCompareCommand;

        private IZoomMenuViewModel _zoomMenuViewModel;

        private readonly ZoomMenuValuesViewModel _zoomDevelopMenuValuesViewModel;

        private bool _isQuickCompare;

        private DelegateCommand _zoomCommand;
        private DelegateCommand _openLinkCommand;
        private DelegateCommand _buyCommand;

        /// <summary>
        /// Busy flags set by SetIsRemoving and SetIsApplying; _isApplying also disables the zoom
        /// command.
        /// </summary>
        protected bool _isRemoving;
        protected bool _isApplying;

        private bool _isShowTips;
        /// <summary>
        /// Events already reported during the current visit; SendAnalytics skips any event found
        /// here, and OnNavigateFrom empties the list.
        /// </summary>
        private List<AnalyticsEventsEnum> _sendedAnalyticEvents = new List<AnalyticsEventsEnum>();

        private int _remainingAttemptsCount;
        private bool _isFreemium;

        public DelegateCommand<bool?> QuickCompareCommand =>
            _quickCompareCommand ?? (_quickCompareCommand = new DelegateCommand<bool?>(
                QuickCompareCommandExecute, QuickCompareCommandCanExecute));

        public DelegateCommand ZoomCommand =>
            _zoomCommand ?? (_zoomCommand = new DelegateCommand(ZoomCommandExecute, ZoomCommandCanExecute));

        public DelegateCommand OpenLinkCommand =>
            _openLinkCommand ?? (_openLinkCommand = new DelegateCommand(OpenLinkCommandExecute));

        public DelegateCommand BuyCommand =>
            _buyCommand ?? (_buyCommand = new DelegateCommand(BuyCommandExecute));

        /// <summary>
        /// Availability comes straight from the history mediator's Undo check, read once when this
        /// command is first created.
        /// </summary>
        public DelegateCommand UndoCommand =>
            _undoCommand ?? (_undoCommand = new DelegateCommand(UndoCommandExecute, _historyCommands.Undo.FunctionCanExecute));

        public DelegateCommand RedoCommand =>
            _redoCommand ?? (_redoCommand = new DelegateCommand(RedoCommandExecute, _historyCommands.Redo.FunctionCanExecute));

        public DelegateCommand CloseErrorCommand =>
            _closeErrorCommand ?? (_closeErrorCommand = new DelegateCommand(CloseErrorCommandExecute));

        public DelegateCommand InfoButtonCommand =>
            _infoButtonCommand ?? (_infoButtonCommand = new DelegateCommand(InfoCommandExecute));

        /// <summary>
        /// Display name: the description of GenerativeType, passed through the localizer.
        /// </summary>
        public string Name => GenerativeType.GetDescription().Translate();

        public bool IsChanged { get; set; }

        public bool IsControlInit
        {
            get => _isControlInit;
            set => SetProperty(ref _isControlInit, value);
        }

        public double AvailableWidth
        {
            get => _availableWidth;
            set => SetProperty(ref _availableWidth, value);
        }

        public double AvailableHeight
        {
            get => _availableHeight;
            set => SetProperty(ref _availableHeight, value);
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

        public IZoomMenuViewModel ZoomMenuViewModel
        {
            get => _zoomMenuViewModel;
            set => SetProperty(ref _zoomMenuViewModel, value);
        }

        public bool IsQuickCompare
        {
            get => _isQuickCompare;
            set => SetProperty(ref _isQuickCompare, value);
        }

        public IDescriptionInfo DescriptionInfo
        {
            get => _descriptionInfo;
            set => SetProperty(ref _descriptionInfo, value);
        }

        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                // When SetProperty reports a change to null, the link is cleared too, so closing
                // an error never leaves an old link showing.
                if (SetProperty(ref _errorText, value) && value == null)
                {
                    LinkText = null;
                }
            }
        }

        public string LinkText
        {
            get { return _linkText; }
            set { SetProperty(ref _linkText, value); }
        }

        public bool IsShowTips
        {
            get => _isShowTips;
            set => SetProperty(ref _isShowTips, value);
        }

        public GenerativeTipsViewModel GenerativeTipsViewModel
        {
            get { return _generativeTipsViewModel; }
            set { SetProperty(ref _generativeTipsViewModel, value); }
        }

        public bool IsFreemium
        {
            get { return _isFreemium; }
            set { SetProperty(ref _isFreemium, value); }
        }
        /// <summary>
        /// Computed from the selected model, with false when nothing is selected; it has no setter,
        /// so OnNavigateTo raises its change notification by hand.
        /// </summary>
        public bool IsTutorialPhoto
        {
            get { return _mainContainer.SelectedModel?.IsImageTutorial ?? false; }
        }

        public int RemainingAttemptsCount
        {
            get { return _remainingAttemptsCount; }
            set { SetProperty(ref _remainingAttemptsCount, value); }
        }

        protected abstract FreemiumFeatures FreemiumType { get; }

        public GenerativePanelViewModel(IGenerativeProcessorCreator processorStorage, MainContainer mainContainer,
                                           IEventAggregator eventAggregator, IGenerativeRenderManager renderManager,
                                           IGenerativeBrushViewModel generativeBrushViewModel, IDescriptionInfoProvider descriptionInfoProvider,
                                           IAnalyticsHelper analyticsHelper, IFreemiumFeatureHelper freemiumFeatureHelper)
        {
            _processorStorage = processorStorage;
            _mainContainer = mainContainer;
            _renderManager = renderManager;
            _analyticsHelper = analyticsHelper;
            _eventAggregator = eventAggregator;
            _freemiumFeatureHelper = freemiumFeatureHelper;

            // Set through the field so no change notification fires during construction.
            _isImageVisible = true;

            // The mask starts visible on the preview.
            ImageViewModel = new GenerativeImageViewModel(_renderManager, eventAggregator, generativeBrushViewModel)
            {
                IsMaskVisible = true
            };

            _zoomDevelopMenuValuesViewModel = new ZoomMenuValuesViewModel();

            _historyCommands = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().DamHistoryCommands;
            // The settings model reports scale changes through these two callbacks, which forward
            // them to the zoom menu.
            _imageSettingsModel = new GenEraseImageSettingsModel(mainContainer, _renderManager, _processorStorage)
            {
                FitToScreenScaleChanged = FitToScreenScaleChanged,
                ZoomScaleChanged = ZoomScaleChanged
            };
            // Menu-driven zoom goes the other way, from the zoom menu into the settings model.
            _zoomDevelopMenuValuesViewModel.Zoom += _imageSettingsModel.ZoomValueChange;

            ZoomMenuViewModel = _zoomDevelopMenuValuesViewModel;
            // GenerativeType is abstract and is read here during base construction, so an override
            // must not depend on state the derived constructor sets later.
            DescriptionInfo = descriptionInfoProvider.GetDescriptionInfo(GenerativeType);
        }

        public abstract IControlSettings CreateControlSettings();

        protected abstract void ShowTips(bool isRemoving);

        /// <summary>
        /// Prepares the panel each time it is shown; every handler attached here with += should be
        /// matched by a call to OnNavigateFrom so it is not attached twice.
        /// </summary>
        public virtual void OnNavigateTo()
        {
            IsControlInit = true;

            UpdateButtonsState();
            UpdateQuickCompareCommand();

            IsFreemium = _freemiumFeatureHelper.IsFreemium;
            // Keeps RemainingAttemptsCount current while the panel is shown; OnNavigateFrom
            // detaches it.
            _freemiumFeatureHelper.AttemptsCountChanged += OnAttemptsCountChanged;
            RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType);


            // Undo and redo, whether run from this panel's commands or elsewhere through the
            // mediator, now report analytics once per visit.
            _historyCommands.Undo.ActionExecute += SendUndoAnalytics;
            _historyCommands.Redo.ActionExecute += SendRedoAnalytics;

            var commonCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            // Plain assignment: the global quick-compare command is pointed at this panel,
            // replacing whatever handler it had before.
            commonCommands.ContentCommands.GenerativeQuickCompare.ActionExecute = OnQuickCompareCommand;
            commonCommands.ContentCommands.GenerativeQuickCompare.FunctionCanExecute = OnQuickCompareCommandCanExecute;

            RaisePropertyChanged(nameof(IsTutorialPhoto));
        }

        /// <summary>
        /// Clearing the sent events lets the next visit report each analytics event again, and
        /// setting ErrorText to null also clears LinkText.
        /// </summary>
        public virtual void OnNavigateFrom()
        {
            ImageViewModel.ResetControlSettings();
            IsControlInit = false;

            _freemiumFeatureHelper.AttemptsCountChanged -= OnAttemptsCountChanged;

            _historyCommands.Undo.ActionExecute -= SendUndoAnalytics;
            _historyCommands.Redo.ActionExecute -= SendRedoAnalytics;

            _sendedAnalyticEvents.Clear();
            ErrorText = null;
        }

        public void UpdateQuickCompareCommand()
        {
            QuickCompareCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A null argument only turns the compare flag off, without touching the settings model or
        /// sending analytics. Otherwise the settings model is told only when the requested state
        /// differs (e.g. true while IsQuickCompare is false switches both), and ViewEdit analytics
        /// is sent either way, at most once per visit.
        /// </summary>
        private void QuickCompareCommandExecute(bool? isVisible)
        {
            if (isVisible == null)
            {
                SetImageQuickCompare(false);
            }
            else
            {
                if (IsQuickCompare != isVisible)
                {
                    SetImageQuickCompare(isVisible.Value);
                    _imageSettingsModel.ImageQuickCompareExecute(isVisible.Value);
                }
                SendAnalytics(AnalyticsEventsEnum.ViewEdit);
            }
        }

        /// <summary>
        /// Leaves the flag untouched when it is already true and true is requested; every other
        /// request assigns it.
        /// </summary>
        private void SetImageQuickCompare(bool isVisible)
        {
            if (IsQuickCompare && IsQuickCompare == isVisible)
            {
                return;
            }
            IsQuickCompare = isVisible;
        }

        /// <summary>
        /// Ignores its argument; compare is available only when a current processor exists and
        /// reports that it is not in its initial state, so a null processor gives false.
        /// </summary>
        protected virtual bool QuickCompareCommandCanExecute(bool? isQuickCompare)
        {
            return _processorStorage.CurrentProcessor?.IsInInitialState() == false;
        }

        /// <summary>
        /// Entry point for the global quick-compare command: it requests the opposite of the
        /// current state.
        /// </summary>
        protected virtual void OnQuickCompareCommand()
        {
            QuickCompareCommandExecute(!IsQuickCompare);
        }

        private bool OnQuickCompareCommandCanExecute()
        {
            return QuickCompareCommandCanExecute(IsQuickCompare);
        }


        private void ZoomCommandExecute()
        {
            ZoomMenuViewModel.ZoomCommandExecute();
        }

        /// <summary>
        /// Zoom needs a processor and is disabled while an apply is running.
        /// </summary>
        private bool ZoomCommandCanExecute()
        {
            return _processorStorage.CurrentProcessor != null && !_isApplying;
        }

        private void ZoomScaleChanged(double value)
        {
            _zoomDevelopMenuValuesViewModel.ZoomScaleChanged(value);
        }

        private void FitToScreenScaleChanged(double value)
        {
            _zoomDevelopMenuValuesViewModel.SetFitToScreenValue(value);
        }

        /// <summary>
        /// Notifies execute-command listeners and hides any error currently shown.
        /// </summary>
        public virtual void UpdateButtonsState()
        {
            UpdateExecuteCommand?.Invoke();
            ErrorText = null;
        }

        private void OpenLinkCommandExecute()
        {
            UrlManager.OpenUrl(DescriptionInfo.Link, false, true);
        }

        private void BuyCommandExecute()
        {
            // Only publishes ShowPurchase on the event aggregator; the panel does nothing more
            // itself.
            _eventAggregator.GetEvent<ShowPurchase>().Publish();
        }

        /// <summary>
        /// SetIsRemoving and SetIsApplying write the same IsBusy flag on the render manager, so the
        /// later of the two calls decides it; e.g. SetIsApplying(true) followed by
        /// SetIsRemoving(false) leaves IsBusy false.
        /// </summary>
        public virtual void SetIsRemoving(bool isRemoving)
        {
            _isRemoving = isRemoving;
            _renderManager.IsBusy = isRemoving;
        }

        public virtual void SetIsApplying(bool isApplying)
        {
            _isApplying = isApplying;
            _renderManager.IsBusy = isApplying;
        }

        /// <summary>
        /// Runs the mediator's undo action, which also fires SendUndoAnalytics while the panel is
        /// shown, then refreshes both commands' availability.
        /// </summary>
        private void UndoCommandExecute()
        {
            _historyCommands.Undo?.ActionExecute?.Invoke();
            UpdateUndoRedo();
        }

        private void RedoCommandExecute()
        {
            _historyCommands.Redo?.ActionExecute?.Invoke();
            UpdateUndoRedo();
        }

        public virtual void UpdateUndoRedo()
        {
            UndoCommand?.RaiseCanExecuteChanged();
            RedoCommand?.RaiseCanExecuteChanged();
        }

        private void InfoCommandExecute()
        {
            SendAnalytics(AnalyticsEventsEnum.InfoWhatsThis);
        }

        private void SendUndoAnalytics()
        {
            SendAnalytics(AnalyticsEventsEnum.Undo);
        }

        private void SendRedoAnalytics()
        {
            SendAnalytics(AnalyticsEventsEnum.Redo);
        }

        /// <summary>
        /// Reports each event at most once per visit: e.g. a first Undo is sent and recorded, and a
        /// second Undo returns at the first check. Only the erase, background and swap filter types
        /// map to a category; any other type returns without sending or recording. The selected
        /// model's Guid, or null, goes with the event.
        /// </summary>
        public void SendAnalytics(AnalyticsEventsEnum analyticsEvents)
        {
            if (_sendedAnalyticEvents.Contains(analyticsEvents))
            {
                return;
            }

            Common.Enums.Analytics.AnalyticsEventCategory analyticsEventCategory;
            switch (GenerativeType)
            {
                case FilterType.GenerativeErase:
                    analyticsEventCategory = Common.Enums.Analytics.AnalyticsEventCategory.GenerativeErase;
                    break;
                case FilterType.GenerativeBackground:
                    analyticsEventCategory = Common.Enums.Analytics.AnalyticsEventCategory.GenerativeBackground;
                    break;
                case FilterType.GenerativeSwap:
                    analyticsEventCategory = Common.Enums.Analytics.AnalyticsEventCategory.GenerativeSwap;
                    break;
                default:
                    return;
            }
            _analyticsHelper.SendAnalyticsAsync(analyticsEvents, analyticsEventCategory, _mainContainer.SelectedModel?.Guid);
            // Recorded only after the send call, so an unmapped type is never marked as sent.
            _sendedAnalyticEvents.Add(analyticsEvents);
        }

        /// <summary>
        /// ErrorText is set first because changing it to null clears LinkText; setting LinkText
        /// afterwards keeps the given link, so ShowError(null, link) still ends with the link set.
        /// </summary>
        public void ShowError(string error, string link = null)
        {
            ErrorText = error;
            LinkText = link;
        }

        private void CloseErrorCommandExecute()
        {
            ErrorText = null;
        }

        /// <summary>
        /// The changed feature argument is ignored; the count is read again for this panel's
        /// FreemiumType.
        /// </summary>
        private void OnAttemptsCountChanged(FreemiumFeatures features)
        {
            RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType);
        }
    }
}
