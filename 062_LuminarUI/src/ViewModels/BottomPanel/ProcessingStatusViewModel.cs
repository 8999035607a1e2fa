/*
 * Drives a processing status indicator from the reporter's StatusChanged event. Two 500 ms
 * dispatcher timers control visibility. The indicator appears only if processing is still running
 * when the show-up timer fires, and once shown it stays for at least one more interval. When
 * processing stops, hiding waits for the minimum-visibility tick or for NextStatusDelayMS, and
 * TryToHide hides only if no new processing has started by then. A message change during
 * processing raises TextAnimationRequested with the previous text, through the dispatcher.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.MVVM;

namespace Luminar.UI.ViewModels.BottomPanel
{
    public class ProcessingStatusViewModel : ObservableItem
    {
        private readonly DispatcherTimer _minimumVisibilityTimer;
        private readonly DispatcherTimer _showUpTimer;
        /// <summary>
        /// Used by both timers: as the delay before showing and as the minimum time shown.
        /// </summary>
        private readonly TimeSpan _timeout = TimeSpan.FromMilliseconds(500);
        private readonly IProcessingStatusReporter _processingStatusReporter;
        private readonly IDispatcher _dispatcher;

        private bool _isVisible;
        private string _message;
        private string _oldMessage;

        private bool _isApplying;
        private string _messageText;

        public ProcessingStatusViewModel(IProcessingStatusReporter processingStatusReporter, 
                                         IDispatcher dispatcher)
        {
            _processingStatusReporter = processingStatusReporter;
            _dispatcher = dispatcher;

            _showUpTimer = new DispatcherTimer { Interval = _timeout };
            _showUpTimer.Tick += OnShowUpTimerTick;

            _minimumVisibilityTimer = new DispatcherTimer { Interval = _timeout };
            _minimumVisibilityTimer.Tick += OnMinVisibilityTimerTick;

            _processingStatusReporter.StatusChanged += OnProcessingStatusChanged;
        }

        /// <summary>
        /// Handlers receive the text being replaced. For example, if the message goes from "A" to
        /// "B" while applying, handlers get "A".
        /// </summary>
        public event Action<string> TextAnimationRequested;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        private void OnShowUpTimerTick(object sender, EventArgs e)
        {
            // Each timer is one-shot: it stops on its first tick.
            _showUpTimer.Stop();
            StartShowUp();
        }

        private void OnMinVisibilityTimerTick(object sender, EventArgs e)
        {
            _minimumVisibilityTimer.Stop();
            TryToHide();
        }

        private async void OnProcessingStatusChanged(bool isApplying, string message, FilterType filterType)
        {
            try
            {
                // A null _messageText means no message has arrived since the last hide, so the
                // first message of a new run never counts as changed and never animates. After a
                // hide, "Applying" gives false, and a following "Saving" gives true.
                bool messageChanged = _messageText != null && _messageText != message;
                if (messageChanged)
                {
                    // Message still holds the previous text at this point, because it is
                    // overwritten only below.
                    _oldMessage = Message;
                }

                if (isApplying && messageChanged)
                {
                    _dispatcher.Invoke(() => TextAnimationRequested?.Invoke(_oldMessage));
                }

                Message = message;
                _messageText = message;

                // The timers react only when isApplying changes. Repeated reports of the same
                // state only update the text.
                if (_isApplying != isApplying)
                {
                    _isApplying = isApplying;
                    if (!_isApplying)
                    {
                        // Stopping the show-up timer means processing that ends within 500 ms
                        // never shows the indicator.
                        _showUpTimer.Stop();
                        // While the minimum-visibility timer runs, its tick will call TryToHide,
                        // so nothing more is done here.
                        if (_minimumVisibilityTimer.IsEnabled)
                        {
                            return;
                        }

                        // Otherwise hiding waits for the reporter's delay. If processing restarts
                        // during that wait, TryToHide sees _isApplying as true and leaves the
                        // indicator shown. For example, with a 300 ms delay and new work at 100
                        // ms, the indicator stays visible.
                        await Task.Delay(_processingStatusReporter.NextStatusDelayMS);
                        TryToHide();
                    }
                    else
                    {
                        // The guard keeps a running countdown from being restarted by a repeated
                        // start.
                        if (!_showUpTimer.IsEnabled)
                            _showUpTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // Because the handler is async void, failures are logged as warnings instead of
                // propagating.
                Log.Warning("Error on showing processing animation. " + ex.Message);
            }
        }

        private void StartShowUp()
        {
            // Visibility follows _isApplying as it stands when the show-up timer ticks.
            IsVisible = _isApplying;
            if (IsVisible)
            {
                // Starts the minimum display time of one 500 ms interval.
                _minimumVisibilityTimer.Start();
            }
        }

        private void TryToHide()
        {
            if (!_isApplying)
            {
                IsVisible = _isApplying;
                // Clearing the stored text resets change detection, so the next run's first
                // message does not animate.
                _messageText = null;
            }
        }
    }
}
