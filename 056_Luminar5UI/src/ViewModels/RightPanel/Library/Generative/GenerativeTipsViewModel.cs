/*
 * Cycles through a list of tip keys while a generation runs, translating one at a time into
 * CurrentTip. StartShow resets to the first tip and starts a thread-pool timer. Each tick is
 * passed through the dispatcher to NextTip, so the index and properties change on the dispatcher's
 * thread. FinishShow stops the timer, clears the tip and turns IsShowing off, and NextTip checks
 * that flag, so a tick already queued at that point changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;
using Common.MVVM;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    /// <summary>
    /// The tips a generative panel shows while a generation runs: from StartShow to FinishShow
    /// they follow one another in the order given, from the first again after the last.
    /// </summary>
    public class GenerativeTipsViewModel : ObservableItem
    {
        /// <summary>
        /// Used as both the first delay and the period, so every tip, the first included, stays six
        /// seconds.
        /// </summary>
        private static readonly TimeSpan TipDuration = TimeSpan.FromSeconds(6);

        private readonly IOnlineUrls _onlineUrls;
        private readonly IDispatcher _dispatcher;
        private readonly List<string> _tips;
        private Timer _timer;
        private int _tipIndex;
        private string _currentTip;
        private bool _isShowing;

        public GenerativeTipsViewModel(IOnlineUrls onlineUrls, IDispatcher dispatcher, List<string> tips)
        {
            _onlineUrls = onlineUrls;
            _dispatcher = dispatcher;
            // Null becomes an empty list. The given list is kept, not copied, so a caller's later
            // changes show from the next tip on.
            _tips = tips ?? new List<string>();
        }

        public string CurrentTip
        {
            get => _currentTip;
            private set => SetProperty(ref _currentTip, value);
        }

        public bool IsShowing
        {
            get => _isShowing;
            private set => SetProperty(ref _isShowing, value);
        }

        public void StartShow()
        {
            // A repeated StartShow disposes the running timer before creating a new one and
            // restarts from the first tip.
            StopTimer();
            _tipIndex = 0;
            ShowTip();
            IsShowing = true;
            // The callback runs on a pool thread and only queues NextTip on the dispatcher, so the
            // timer itself sets no property off the dispatcher's thread.
            _timer = new Timer(_ => _dispatcher.BeginInvoke(NextTip), null, TipDuration, TipDuration);
        }

        public void FinishShow()
        {
            StopTimer();
            IsShowing = false;
            CurrentTip = null;
        }

        private void NextTip()
        {
            if (!IsShowing || _tips.Count == 0)
                return;

            // Wraps round: with three tips the index goes 0, 1, 2, 0. The Count check above keeps
            // the modulo from dividing by zero.
            _tipIndex = (_tipIndex + 1) % _tips.Count;
            ShowTip();
        }

        private void ShowTip()
        {
            // With no tips CurrentTip stays null, while StartShow still sets IsShowing to true.
            CurrentTip = _tips.Count > 0 ? _tips[_tipIndex].Translate() : null;
        }

        private void StopTimer()
        {
            // Dispose does not wait for a callback already running. After FinishShow such a tick
            // may still queue NextTip, which returns at once because IsShowing is false.
            _timer?.Dispose();
            _timer = null;
        }
    }
}
