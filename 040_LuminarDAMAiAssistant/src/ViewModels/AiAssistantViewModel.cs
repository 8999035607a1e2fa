/*
 * Drives a chat panel that sends prompts about the selected image to AiAssistantModel, shows the
 * answers and keeps one chat history per image guid. Prompts go out through SendPrompt. Replies
 * come back on the model's AiAssistantResponseReceived event and are kept only when they belong to
 * the image whose chat is open (_lastOpenedChatGuid). Opening the panel loads that image's history
 * and subscribes to image-selection and right-panel events, and hiding it unsubscribes them, so
 * those handlers act only while the chat is shown. A connection monitor runs once the assistant is
 * available and cancels a pending request on any network change, while ratings, onboarding flags
 * and the window's position and size go to settings or analytics.
 */
using Common.Enums.Analytics;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Native.Helpers;
using Common.Web.Cloud.DataModels;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.AiAssistant.DataModels;
using Luminar.DAM.AiAssistant.Enums;
using Luminar.DAM.AiAssistant.Models;
using Luminar.DAM.AiAssistant.ViewModels;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Settings;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Luminar.DAM.AiAssistant.ViewModels
{
    public class AiAssistantViewModel : ObservableItem, IAiAssistantViewModel
    {
        /// <summary>
        /// Analytics label for typed prompts; default scenarios report their own Name instead.
        /// </summary>
        private const string DefaultAnalyticsPromptName = "user question";
        private const string FeatureName = "AI Assistant";
        /// <summary>
        /// Published together with FeatureName by OpenFeedbackCommandExecute as the
        /// ShowFeatureFeedback payload.
        /// </summary>
        private const string DislikeValue = "0";
        /// <summary>
        /// Translated once per instance at construction and reused by each reset confirmation
        /// dialog.
        /// </summary>
        private readonly string _resetCaption = "Are you sure you want to reset this chat?".Translate();
        private readonly string _resetText = "This will permanently delete all chat history.".Translate();

        private readonly IEventAggregator _eventAggregator;
        private readonly AiAssistantModel _model;
        private readonly MainContainer _mainContainer;
        private readonly IInternetConnectionMonitor _connectionMonitor;
        private readonly IDispatcher _dispatcher;
        private readonly IDialogCreator _dialogCreator;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IAnalyticsHelper _analyticsHelper;
        private readonly IDAMSettings _settings;
        private readonly IOnlineUrls _onlineUrls;
        private readonly DevicePowerNotificationListener _devicePowerNotificationListener;
        private Size _aiAssistantInitialSize;
        private Point _aiAssistantInitialPosition;
        private bool _isChatVisible;
        private Size _chatSize;
        private string _prompt;
        private bool _isInternetConnectionAvailable;
        private bool _isWaitingResponse;
        /// <summary>
        /// Guid of the image whose chat is in Messages. Each reply's ImageGuid is compared against
        /// it, so replies for other images are dropped. It is set to null on selection change so
        /// the next opening reloads history.
        /// </summary>
        private string? _lastOpenedChatGuid;
        private bool _isError;
        private bool _isShowAssistantPopup;
        /// <summary>
        /// Guards StartConnectionMonitor and StopConnectionMonitor so the monitor is started and
        /// its handler attached at most once at a time.
        /// </summary>
        private bool _isConnectionMonitorWorking = false;
        private bool _isLike;
        private bool _isDisliked;
        private bool _isShowLikeDislikeButtons;
        private bool _isTipVisible;
        private double _collapsedHeight;
        private double _collapsedWidth;
        /// <summary>
        /// Auto-hide timer for the feedback tip, shared by ShowFeedbackTip and CloseFeedbackTip so
        /// a newer tip or an explicit close stops the previous pending hide.
        /// </summary>
        private CancellationTokenSource _thinkingCts;
        private DelegateCommand _toggleChatVisibilityCommand;
        private DelegateCommand _sendCommand;
        private DelegateCommand<bool?>? _focusChangedCommand;
        private DelegateCommand<AiAssistantPrompt>? _sendDefaultScenarioCommand;
        private DelegateCommand _resetChatCommand;
        private DelegateCommand _scrollDownCommand;
        private DelegateCommand _closeOnboardingCommand;
        private DelegateCommand<ToolRecommendationModel> _navigateToFilterCommand;
        private DelegateCommand _closeFeedbackTipCommand;
        private DelegateCommand _openInfoCommand;
        private DelegateCommand _openFeedbackCommand;
        private DelegateCommand<object> _aiAssistantDragCompletedCommand;
        private DelegateCommand<object> _saveAiAssistantSizeCommand;

        /// <summary>
        /// Raised after each send and by ScrollDownCommand; the view does the scrolling.
        /// </summary>
        public event Action ScrollToBottomRequested;

        /// <summary>
        /// Raised with the newest user message after every reply, so the view can bring the
        /// question behind the answer into view.
        /// </summary>
        public event Action<BaseChatMessageViewModel> ScrollToLastUserMessageRequested;

        /// <summary>
        /// The parameter is checked at runtime; only a Point here, or a Size for the resize
        /// command, is persisted.
        /// </summary>
        public DelegateCommand<object> AiAssistantDragCompletedCommand =>
            _aiAssistantDragCompletedCommand ??= new DelegateCommand<object>(OnDragCompleted);

        public DelegateCommand<object> SaveAiAssistantSizeCommand =>
            _saveAiAssistantSizeCommand ??= new DelegateCommand<object>(OnResizeCompleted);

        /// <summary>
        /// ResetChat replaces this with a new instance and raises the change for Messages itself,
        /// because this auto-property setter raises nothing.
        /// </summary>
        public ObservableCollection<BaseChatMessageViewModel> Messages { get; private set; } = new();

        public ObservableCollection<AiAssistantPrompt> DefaultScenarios { get; private set; }

        public string Prompt
        {
            get => _prompt;
            set => SetProperty(ref _prompt, value);
        }

        public Size ChatSize
        {
            get => _chatSize;
            set => SetProperty(ref _chatSize, value);
        }

        public bool IsChatVisible
        {
            get => _isChatVisible;
            set => SetProperty(ref _isChatVisible, value);
        }

        public bool IsShowAssistantPopup
        {
            get => _isShowAssistantPopup;
            set => SetProperty(ref _isShowAssistantPopup, value);
        }

        /// <summary>
        /// Setting true sends like feedback before the flag is stored; setting false, as
        /// ResetFeedback does, sends nothing.
        /// </summary>
        public bool IsLiked
        {
            get => _isLike;
            set
            {
                if (value)
                {
                    Feedback(true).Await();
                }
                SetProperty(ref _isLike, value);
            }
        }

        /// <summary>
        /// Same pattern as IsLiked, sending dislike feedback only when set to true.
        /// </summary>
        public bool IsDisliked
        {
            get => _isDisliked;
            set
            {
                if (value)
                {
                    Feedback(false).Await();
                }
                SetProperty(ref _isDisliked, value);
            }
        }

        public bool IsShowFeedbackButtons
        {
            get => _isShowLikeDislikeButtons;
            set => SetProperty(ref _isShowLikeDislikeButtons, value);
        }

        public bool IsInternetConnectionAvailable
        {
            get => _isInternetConnectionAvailable;
            set => SetProperty(ref _isInternetConnectionAvailable, value);
        }

        public bool IsWaitingResponse
        {
            get => _isWaitingResponse;
            set => SetProperty(ref _isWaitingResponse, value);
        }

        public bool IsError
        {
            get => _isError;
            set => SetProperty(ref _isError, value);
        }

        public bool IsTipVisible
        {
            get => _isTipVisible;
            set => SetProperty(ref _isTipVisible, value);
        }

        public double CollapsedHeight
        {
            get => _collapsedHeight;
            set => SetProperty(ref _collapsedHeight, value);
        }

        public double CollapsedWidth
        {
            get => _collapsedWidth;
            set => SetProperty(ref _collapsedWidth, value);
        }

        public Point AiAssistantInitialPosition
        {
            get => _aiAssistantInitialPosition;
            set => SetProperty(ref _aiAssistantInitialPosition, value);
        }
        
        public Size AiAssistantInitialSize
        {
            get => _aiAssistantInitialSize;
            set => SetProperty(ref _aiAssistantInitialSize, value);
        }

        /// <summary>
        /// Computed from Messages, so every add or reset raises its change notification by hand.
        /// </summary>
        public bool IsChatEmpty => Messages.Count == 0;

        /// <summary>
        /// Read live from the extensions manager, which is why the user, account, power and
        /// availability handlers re-raise it.
        /// </summary>
        public bool IsAIAssistantAvailable => _extensionsManager.IsAIAssistantAvailable;

        public DelegateCommand ToggleChatVisibilityCommand =>
            _toggleChatVisibilityCommand ??= new DelegateCommand(ToggleChatVisibilityExecute);

        public DelegateCommand ResetChatCommand
            => _resetChatCommand ??= new DelegateCommand(ResetChatExecute);

        public DelegateCommand SendCommand =>
            _sendCommand ??= new DelegateCommand(SendCommandExecute);

        public DelegateCommand<bool?> FocusChangedCommand =>
            _focusChangedCommand ??= new DelegateCommand<bool?>(OnFocusChanged);

        public DelegateCommand<AiAssistantPrompt> SendDefaultScenarioCommand =>
            _sendDefaultScenarioCommand ??= new DelegateCommand<AiAssistantPrompt>(SendDefaultScenarioCommandExecute);

        public DelegateCommand ScrollDownCommand =>
            _scrollDownCommand ??= new DelegateCommand(ScrollDownCommandExecute);

        public DelegateCommand CloseOnboardingCommand =>
            _closeOnboardingCommand ??= new DelegateCommand(CloseOnboardingCommandExecute);

        public DelegateCommand<ToolRecommendationModel> NavigateToFilterCommand =>
            _navigateToFilterCommand ??= new DelegateCommand<ToolRecommendationModel>(NavigateToFilterCommandExecute);

        public DelegateCommand CloseFeedbackTipCommand =>
            _closeFeedbackTipCommand ??= new DelegateCommand(CloseFeedbackTip);

        public DelegateCommand OpenFeedbackCommand =>
            _openFeedbackCommand ??= new DelegateCommand(OpenFeedbackCommandExecute);

        public DelegateCommand OpenInfoCommand =>
            _openInfoCommand ??= new DelegateCommand(OpenInfoCommandExecute);

        /// <summary>
        /// licenseChecker is used only to subscribe to user changes and is not stored. Position and
        /// size come from settings here, before Initialize copies the size into ChatSize.
        /// </summary>
        public AiAssistantViewModel(
            IEventAggregator eventAggregator,
            AiAssistantModel model,
            MainContainer mainContainer,
            IInternetConnectionMonitor connectionMonitor,
            IDispatcher dispatcher,
            IDialogCreator dialogCreator,
            ILicenseChecker licenseChecker,
            IExtensionsManager extensionsManager,
            IRightPanelStateReporter rightPanelStateReporter,
            IAnalyticsHelper analyticsHelper,
            IOnlineUrls onlineUrls,
            IDAMSettings settings,
            DevicePowerNotificationListener devicePowerNotificationListener)
        {
            _eventAggregator = eventAggregator;
            _model = model;
            _mainContainer = mainContainer;
            _connectionMonitor = connectionMonitor;
            _dispatcher = dispatcher;
            _dialogCreator = dialogCreator;
            _extensionsManager = extensionsManager;
            _rightPanelStateReporter = rightPanelStateReporter;
            _analyticsHelper = analyticsHelper;
            _settings = settings;
            _onlineUrls = onlineUrls;
            _devicePowerNotificationListener = devicePowerNotificationListener;
            AiAssistantInitialPosition = new Point(_settings.AiAssistantPositionLeft, _settings.AiAssistantPositionTop);
            AiAssistantInitialSize = new Size(_settings.AiAssistantWidth, _settings.AiAssistantHeight);
            licenseChecker.UserChanged += OnUserChanged;
            extensionsManager.AiAssistantAvailabilityChanged += OnAiAssistantAvailabilityChanged;
            _devicePowerNotificationListener.SystemStatusChanged += OnSystemStatusChanged;
            Initialize();
        }

        private void Initialize()
        {
            // Depends on AiAssistantInitialSize having been set from settings in the constructor,
            // so Initialize must run after that.
            ChatSize = AiAssistantInitialSize;

            DefaultScenarios = new ObservableCollection<AiAssistantPrompt>
            {
                new("Enhance this photo"),
                new("Turn this photo black and white"),
                new("How to remove distractions?"),
                new("How to make this image look more moody and cinematic?")
            };

            _model.AiAssistantResponseReceived += OnAiAssistantDataReceived;
            // The monitor starts here only if the assistant is already available. Otherwise
            // OnUserChanged, OnSystemStatusChanged or OnAiAssistantAvailabilityChanged start it
            // later.
            if (IsAIAssistantAvailable && !_isConnectionMonitorWorking)
            {
                StartConnectionMonitor();
            }
            // Seeds the flag from the monitor's current state, since ConnectionStatusChanged
            // reports only later changes.
            IsInternetConnectionAvailable = _connectionMonitor.IsConnected;
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigateToModuleStart);
            _eventAggregator.GetEvent<NavigationToAccountModuleEvent>().Subscribe(OnNavigateToAccountModuleStart);
            _eventAggregator.GetEvent<ToggleAiAssistantEvent>().Subscribe(ToggleChatVisibilityExecute);
        }

        /// <summary>
        /// Starts the monitor, sets the guard flag and attaches the handler that keeps
        /// IsInternetConnectionAvailable current; StopConnectionMonitor undoes all three.
        /// </summary>
        private void StartConnectionMonitor()
        {
            _connectionMonitor.Start();
            _isConnectionMonitorWorking = true;
            _connectionMonitor.ConnectionStatusChanged += OnNetworkAvailabilityChanged;
        }

        private void StopConnectionMonitor()
        {
            _connectionMonitor.Stop();
            _isConnectionMonitorWorking = false;
            _connectionMonitor.ConnectionStatusChanged -= OnNetworkAvailabilityChanged;
        }

        public void ShowOnboardingPopupIfNeed()
        {
            // The popup shows until the persisted IsAssistantPopupSeen flag has been set once.
            IsShowAssistantPopup = !SettingsProvider.DAMSettings.IsAssistantPopupSeen;
        }

        public void HideOnboardingPopupIfNeed()
        {
            // Marks onboarding as seen only if the popup was actually showing.
            if (IsShowAssistantPopup)
            {
                SetAssistantSeenIfNeeded();
            }
        }

        /// <summary>
        /// Sends the rating for the open image's chat to the model, then records Like or Dislike in
        /// analytics, then shows the tip for five seconds.
        /// </summary>
        private async Task Feedback(bool isLike)
        {
            await _model.SendFeedbackAsync(isLike, _lastOpenedChatGuid);
            await _analyticsHelper.SendAnalyticsAsync(
                AnalyticsEventsEnum.AiAssistantMessageRated,
                isLike ? "Like" : "Dislike");

            ShowFeedbackTip();
        }

        private void ResetFeedback()
        {
            // Both go through the setters, but no feedback is sent because only true triggers
            // Feedback.
            IsLiked = false;
            IsDisliked = false;
        }

        /// <summary>
        /// As async void, this carries on after the caller returns. An earlier timer is cancelled
        /// first so its expiry can't hide this newer tip. If CloseFeedbackTip or a later call
        /// cancels this timer, the method returns without touching IsTipVisible.
        /// </summary>
        private async void ShowFeedbackTip()
        {
            _thinkingCts?.Cancel();
            var cts = new CancellationTokenSource();
            _thinkingCts = cts;

            IsTipVisible = true;
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(5), cts.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            // Covers a cancellation that arrives after the delay completed but before this line
            // runs.
            if (!cts.IsCancellationRequested)
            {
                IsTipVisible = false;
            }
        }

        private void OpenInfoCommandExecute()
        {
            UrlManager.OpenUrl(_onlineUrls.AiAssistantInfoUrl, false);
        }

        private void OpenFeedbackCommandExecute()
        {
            _eventAggregator.GetEvent<ShowFeatureFeedback>().Publish((FeatureName, DislikeValue));
        }

        private void CloseFeedbackTip()
        {
            _thinkingCts?.Cancel();
            IsTipVisible = false;
        }

        private void SendCommandExecute()
        {
            SendPrompt();
        }

        private void SendPrompt(AiAssistantPrompt? assistantPrompt = null)
        {
            // A default scenario reports its own Name; a typed prompt reports the fixed "user
            // question" label.
            string analyticsPromptName = assistantPrompt != null
                    ? assistantPrompt.Name
                    : DefaultAnalyticsPromptName;

            // Feedback controls belong to the previous answer, so they are hidden and cleared
            // before a new request goes out.
            IsShowFeedbackButtons = false;
            ResetFeedback();

            // The model decides whether a request is made and builds the user message. The bubble
            // is added and waiting starts only when it returns true with a message; the prompt is
            // cleared and analytics sent either way.
            if (_model.RequestImage(Prompt, out UserChatMessageViewModel? userChatMessage) && userChatMessage != null)
            {
                // Messages is bound to the view, so the add goes through the dispatcher.
                _dispatcher.Invoke(() =>
                {
                    Messages.Add(userChatMessage);
                });

                IsWaitingResponse = true;
            }

            Prompt = string.Empty;
            ScrollToBottomRequested?.Invoke();
            RaisePropertyChanged(nameof(IsChatEmpty));
            // Fire-and-forget; the task is discarded.
            _ = _analyticsHelper.SendAnalyticsAsync(AnalyticsEventsEnum.AiAssistantMessageSent, analyticsPromptName);
        }

        private void ResetChatExecute()
        {
            // Without a selected image there is nothing to reset and no dialog is shown.
            string? currentImageGuid = _mainContainer?.Current?.Storage.SelectedModel?.Guid;

            if (!currentImageGuid.IsNullOrEmpty())
            {
                MessageBoxInfo resetConfirmation = new(
                    _resetCaption,
                    _resetText,
                    CustomMessageBoxButton.YesNo);

                DialogResult reply = _dialogCreator.CustomMessageBox.ShowDialog(resetConfirmation);

                if (reply == DialogResult.Yes)
                {
                    // The image's stored history is cleared and any pending request cancelled,
                    // then the view is emptied and the model is told to reset.
                    _model.ClearChatHistoryByGuid(currentImageGuid);
                    _model.CancelRequest();
                    ResetChat();
                    _model.RequestReset();
                }
            }
        }

        private void SendDefaultScenarioCommandExecute(AiAssistantPrompt defaultPrompt)
        {
            // Scenario buttons do nothing while offline. The scenario's Text becomes the prompt,
            // so SendPrompt sends it like typed input but with the scenario as the analytics
            // label.
            if (IsInternetConnectionAvailable)
            {
                Prompt = defaultPrompt.Text;
                SendPrompt(defaultPrompt);
            }
        }

        private void CloseOnboardingCommandExecute()
        {
            SettingsProvider.DAMSettings.IsAssistantPopupSeen = true;
            // Always ends false, because the flag was just set to true.
            IsShowAssistantPopup = !SettingsProvider.DAMSettings.IsAssistantPopupSeen;
        }

        private void OnFocusChanged(bool? isFocused)
        {
            // A null focus state counts as unfocused, which releases the shortcut lock.
            LockShortcut(isFocused.GetValueOrDefault());
        }

        private void ToggleChatVisibilityExecute()
        {
            // The toggle, from the command or from ToggleAiAssistantEvent, is ignored while the
            // assistant is unavailable.
            if(_extensionsManager.IsAIAssistantAvailable)
            {
                SetVisibility(!IsChatVisible);
                // Only closing is reported here; SetVisibility sends the opened event itself.
                if(!IsChatVisible)
                {
                    SendAnalyticsEventByRightPanel(AnalyticsEventsEnum.AiAssistantClosed);
                }
            }
        }

        public void LockShortcut(bool isLock)
        {
            // Publishes true while the chat input has focus and false when it loses focus or the
            // chat hides.
            _eventAggregator.GetEvent<AiAssistantInputFocusChanged>().Publish(isLock);
        }

        private void OnAiAssistantDataReceived(AssistantChatMessageViewModel assistantChatMessage)
        {
            AiAssistantAnswerDataModel? model = assistantChatMessage.AssistantMessage;

            // Drops replies for any image other than the open chat. A null AssistantMessage gives
            // a null guid, which passes only while no chat is open, and then goes to the error
            // branch.
            if (model?.ImageGuid != _lastOpenedChatGuid)
            {
                return;
            }

            IsWaitingResponse = false;

            // After a good answer is shown, earlier error entries for this image are removed from
            // its stored history.
            if (model != null && !model.IsError)
            {
                HandleSuccessfulResponse(assistantChatMessage, model.Message);
                _model.RemoveAllPreviousErrorsFromHistory(model.ImageGuid);
            }
            else
            {
                // An empty error message still raises the error state; it just isn't logged.
                if (!string.IsNullOrEmpty(model?.Message))
                {
                    Log.Error("Assistant response error: " + model?.Message);
                }

                RaiseError();
            }

            // Runs for both success and error.
            ScrollToLastUserMessageIfNeeded();
            RaisePropertyChanged(nameof(IsChatEmpty));
        }

        private void HandleSuccessfulResponse(AssistantChatMessageViewModel assistantChatMessage, string message)
        {
            // A successful reply with empty text counts as an error and is not added.
            if (!string.IsNullOrEmpty(message))
            {
                _dispatcher.Invoke(() =>
                {
                    Messages.Add(assistantChatMessage);
                });

                // Feedback buttons appear only if the answer has HasFeedback; a null message
                // counts as false.
                IsShowFeedbackButtons = assistantChatMessage.AssistantMessage?.HasFeedback ?? false;
                HideError();
            }
            else
            {
                RaiseError();
            }
        }

        private void ScrollToLastUserMessageIfNeeded()
        {
            // Picks the newest user bubble; in [user, assistant, user, assistant] that is the
            // third entry.
            var lastUserMessage = Messages
                .LastOrDefault(message => message is UserChatMessageViewModel);

            if (lastUserMessage != null)
            {
                ScrollToLastUserMessageRequested?.Invoke(lastUserMessage);
            }
        }

        private void RaiseError()
        {
            IsError = true;
        }

        private void HideError()
        {
            IsError = false;
        }

        /// <summary>
        /// Called on both connect and disconnect.
        /// </summary>
        private void OnNetworkAvailabilityChanged(bool isConnected)
        {
            IsInternetConnectionAvailable = isConnected;

            // Any connection change while waiting cancels the pending request, so the user has to
            // send the prompt again.
            if (IsWaitingResponse)
            {
                IsWaitingResponse = false;
                _model.CancelRequest();
            }

            // The error flag is cleared when the connection drops, leaving only the offline state
            // set.
            if(!isConnected)
            {
                HideError();
            }
        }

        /// <summary>
        /// The equality check stops event subscriptions from being added twice or removed when
        /// absent.
        /// </summary>
        private void SetVisibility(bool isVisible)
        {
            if (IsChatVisible != isVisible)
            {
                IsChatVisible = isVisible;

                if (IsChatVisible)
                {
                    // On opening, onboarding is marked seen, selection and right-panel events are
                    // subscribed, the selected image's history is loaded, analytics is sent and
                    // the button is flagged as seen.
                    SetAssistantSeenIfNeeded();
                    SubscribeToEvents();
                    RestoreChatHistoryIfNeeded();
                    SendAnalyticsEventByRightPanel(AnalyticsEventsEnum.AiAssistantOpened);
                    _settings.IsAiAssistantButtonSeen = true;

                }
                else
                {
                    // Releases a shortcut lock that focus in the input may still hold.
                    LockShortcut(false);
                    UnsubscribeFromEvents();
                }

                // Published only when visibility actually changed.
                _eventAggregator.GetEvent<AiAssistantVisibilityChangedEvent>().Publish(IsChatVisible);
            }
        }

        private void SetAssistantSeenIfNeeded()
        {
            // Writes the setting only the first time, and the popup is hidden in the same step.
            if (!SettingsProvider.DAMSettings.IsAssistantPopupSeen)
            {
                SettingsProvider.DAMSettings.IsAssistantPopupSeen = true;
                IsShowAssistantPopup = !SettingsProvider.DAMSettings.IsAssistantPopupSeen;
            }
        }

        private void RestoreChatHistoryIfNeeded()
        {
            string? currentImageGuid = _mainContainer?.Current?.Storage.SelectedModel?.Guid;

            // With no selection, or with this image's chat already loaded, Messages and any
            // waiting state stay as they are.
            if (currentImageGuid.IsNullOrEmpty() || _lastOpenedChatGuid == currentImageGuid)
            {
                return;
            }

            Prompt = string.Empty;
            ResetChat();
            // Set before loading, so replies for this image are accepted from now on.
            _lastOpenedChatGuid = currentImageGuid;
            List<BaseChatMessageViewModel>? chatHistory = _model.GetChatHistoryMessagesByGuid(currentImageGuid);

            // ResetChat already emptied Messages, so an image without history simply shows the
            // empty chat.
            if (chatHistory.IsNullOrEmpty())
            {
                RaisePropertyChanged(nameof(IsChatEmpty));
                return;
            }

            BaseChatMessageViewModel? lastMessage = chatHistory.LastOrDefault();

            if (lastMessage != null)
            {
                // A history ending in a user message means the answer is still pending; it is
                // shown as waiting only while online.
                IsWaitingResponse = lastMessage.Owner == ChatMessageOwnerEnum.User && _connectionMonitor.IsConnected;

                if (lastMessage is AssistantChatMessageViewModel assistantMessageViewModel)
                    IsShowFeedbackButtons = assistantMessageViewModel.AssistantMessage?.HasFeedback ?? false;
            }

            Messages.AddRange(chatHistory);
            RaisePropertyChanged(nameof(IsChatEmpty));
        }

        private void OnNavigateToModuleStart(NavigationToViewEnum navigationToViewEnum)
        {
            switch (navigationToViewEnum)
            {
                // These targets hide the chat; any other target leaves it as it is.
                case NavigationToViewEnum.DAM:
                case NavigationToViewEnum.Scan:
                case NavigationToViewEnum.SendToLightroom:
                    SetVisibility(false);
                    break;
            }
        }

        private void OnNavigateToAccountModuleStart(NavigationToAccountViewEnum navigationToViewEnum)
        {
            switch (navigationToViewEnum)
            {
                // Account flows can change availability, so it is re-read before the chat is
                // hidden.
                case NavigationToAccountViewEnum.SignIn:
                case NavigationToAccountViewEnum.CreateAccountSignIn:
                case NavigationToAccountViewEnum.ForgotPassword:
                case NavigationToAccountViewEnum.SyncAccount:
                case NavigationToAccountViewEnum.Error:
                    RaisePropertyChanged(nameof(IsAIAssistantAvailable));
                    SetVisibility(false);
                    break;
            }
        }

        private void OnNavigationToModuleRightPanelStart(NavigationToViewRightPanelEnum navigationToViewRightPanelEnum)
        {
            // Only None closes the chat; this handler is subscribed only while the chat is
            // visible.
            if (navigationToViewRightPanelEnum == NavigationToViewRightPanelEnum.None)
            {
                SetVisibility(false);
            }
        }

        /// <summary>
        /// Subscribed only while the chat is visible. Switching images hides it and clears all
        /// per-image state. Nulling _lastOpenedChatGuid makes the next opening load the new image's
        /// history.
        /// </summary>
        private void OnSelectedImageModelChanged(SelectedImageChangedParameters parameters)
        {
            SetVisibility(false);
            ResetChat();
            _lastOpenedChatGuid = null;
            IsWaitingResponse = false;
            HideError();
            ResetFeedback();
        }

        private void ResetChat()
        {
            // Uses a new collection rather than Clear, which is why Messages is raised explicitly
            // for bindings to pick it up.
            Messages = new ObservableCollection<BaseChatMessageViewModel>();
            // Also stops any pending tip timer.
            CloseFeedbackTip();
            IsShowFeedbackButtons = false;
            IsWaitingResponse = false;
            ResetFeedback();
            RaisePropertyChanged(nameof(Messages));
            RaisePropertyChanged(nameof(IsChatEmpty));
        }

        private void ScrollDownCommandExecute()
        {
            ScrollToBottomRequested?.Invoke();
        }

        private void SubscribeToEvents()
        {
            _eventAggregator.GetEvent<SelectedImageModelChanged>().Subscribe(OnSelectedImageModelChanged);
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>()
                .Subscribe(OnNavigationToModuleRightPanelStart);
        }

        private void UnsubscribeFromEvents()
        {
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>()
                .Unsubscribe(OnNavigationToModuleRightPanelStart);
            _eventAggregator.GetEvent<SelectedImageModelChanged>().Unsubscribe(OnSelectedImageModelChanged);
        }

        /// <summary>
        /// On an account switch the pending request is cancelled, the view cleared and every stored
        /// history dropped. The monitor is then started or stopped to match the new availability.
        /// The string argument is not used.
        /// </summary>
        private void OnUserChanged(string obj)
        {
            _model.CancelRequest();
            ResetChat();
            _model.ClearAllChatHistories();
            RaisePropertyChanged(nameof(IsAIAssistantAvailable));
            if (IsAIAssistantAvailable && !_isConnectionMonitorWorking)
            {
                StartConnectionMonitor();
            }
            else if (!IsAIAssistantAvailable && _isConnectionMonitorWorking)
            {
                StopConnectionMonitor();
            }
            IsInternetConnectionAvailable = _connectionMonitor.IsConnected;
        }

        /// <summary>
        /// On wake the monitor starts if the assistant is available and not running; it is stopped
        /// only when the system sleeps while the assistant is unavailable.
        /// </summary>
        private void OnSystemStatusChanged(bool isAwake)
        {
            RaisePropertyChanged(nameof(IsAIAssistantAvailable));

            if (isAwake && IsAIAssistantAvailable && !_isConnectionMonitorWorking)
            {
                StartConnectionMonitor();
            }
            else if (!isAwake && !IsAIAssistantAvailable && _isConnectionMonitorWorking)
            {
                StopConnectionMonitor();
            }
        }

        /// <summary>
        /// This handler only starts the monitor; stopping is left to OnUserChanged and
        /// OnSystemStatusChanged.
        /// </summary>
        private void OnAiAssistantAvailabilityChanged()
        {
            RaisePropertyChanged(nameof(IsAIAssistantAvailable));
            if (IsAIAssistantAvailable && !_isConnectionMonitorWorking)
            {
                StartConnectionMonitor();
            }
            IsInternetConnectionAvailable = _connectionMonitor.IsConnected;
        }

        private void NavigateToFilterCommandExecute(ToolRecommendationModel recommendation)
        {
            // The chat is hidden before any navigation runs.
            SetVisibility(false);

            if (recommendation.FilterType == FilterType.Distractions)
            {
                _model.NavigateToInstrument(recommendation.FilterType, false, NavigationToViewEnum.None);
            }

            // PortraitEnhancer navigates only when its recommendation targets DevelopPhoto;
            // otherwise nothing runs for it.
            if (recommendation.FilterType == FilterType.PortraitEnhancer)
            {
                if (recommendation.NavigationType == NavigationToViewEnum.DevelopPhoto)
                {
                    _model.NavigateToInstrument(recommendation.FilterType, true, NavigationToViewEnum.DevelopPhoto);
                }
            }
            else
            {
                _model.NavigateToFilter(recommendation.FilterType);
            }
        }

        private void SendAnalyticsEventByRightPanel(AnalyticsEventsEnum analyticsEvent)
        {
            // The label is AiAssistant when the right panel is in Insights mode and ClosedByUser
            // otherwise, for both open and close events.
            string analyticsLabel = _rightPanelStateReporter.IsCurrentMode(NavigationToViewRightPanelEnum.Insights) ?
                AnalyticsEventLabel.AiAssistant.ToString() :
                AnalyticsEventLabel.ClosedByUser.ToString();
            // Not awaited; the task is dropped.
            _analyticsHelper.SendAnalyticsAsync(analyticsEvent, analyticsLabel);
        }

        /// <summary>
        /// The saved coordinates are read back by the constructor of the next instance.
        /// </summary>
        private void OnDragCompleted(object position)
        {
            if (position is Point point)
            {
                _settings.AiAssistantPositionLeft = point.X;
                _settings.AiAssistantPositionTop = point.Y;
            }
        }
        /// <summary>
        /// The saved width and height become AiAssistantInitialSize and ChatSize for the next
        /// instance.
        /// </summary>
        private void OnResizeCompleted(object size)
        {
            if (size is Size newSize)
            {
                _settings.AiAssistantWidth = newSize.Width;
                _settings.AiAssistantHeight = newSize.Height;
            }
        }
    }
}
