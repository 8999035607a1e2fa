/*
 * Progress mask overlay driven through visual states by the nullable IsAnimating property, with a
 * visual brush that renders OpacitySource. True moves the control to ShowState and then RunState.
 * False or null moves it to HideState and, after OpacityFadeDuration, to StopState. That delayed
 * step is dropped if a later Start or Stop cancels it through the shared CancellationTokenSource.
 * Whenever the overlay resizes, the brush's Viewbox and Viewport are set to the same rectangle
 * built from the new size.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Common.Extensions;

namespace Luminar5.UI.Views.TopToolBar
{
    /// <summary>
    /// Interaction logic for ProgressMaskAnimation.xaml
    /// </summary>
    public partial class ProgressMaskAnimation
    {
        /// <summary>
        /// Wait between entering HideState and entering StopState.
        /// </summary>
        public static readonly Duration OpacityFadeDuration = TimeSpan.FromMilliseconds(300);

        public static readonly DependencyProperty IsAnimatingProperty =
            DependencyProperty.Register("IsAnimating", typeof(bool?), typeof(ProgressMaskAnimation),
                new PropertyMetadata(null, (s, e) => (s as ProgressMaskAnimation)?.OnIsAnimatingChanged(e)));

        /// <summary>
        /// Created by Stop; cancelling it drops a pending StopState switch.
        /// </summary>
        private CancellationTokenSource _cts;

        private FrameworkElement _opacitySource;

        public bool? IsAnimating
        {
            get => (bool?)GetValue(IsAnimatingProperty);
            set => SetValue(IsAnimatingProperty, value);
        }

        public FrameworkElement OpacitySource
        {
            get => _opacitySource;
            set
            {
                _opacitySource = value;
                // The setter also places the element as SourceControl's content.
                SourceControl.Content = value;
            }
        }

        public ProgressMaskAnimation()
        {
            InitializeComponent();
            // Lets bindings inside SourceControl resolve against this control.
            SourceControl.DataContext = this;
        }

        private void OnOverlaySizeChanged(object sender, SizeChangedEventArgs e)
        {
            var rect = new Rect(-1, -1, e.NewSize.Width, e.NewSize.Height);
            VisualBrush.Viewbox = rect;
            VisualBrush.Viewport = rect;
        }

        private void OnIsAnimatingChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            // Example: null to false and true to null both reach Stop; only a change to true
            // starts.
            if (e.NewValue is bool s && s)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }

        private void Start()
        {
            // Cancels any pending delayed StopState so it cannot override the run states entered
            // next.
            _cts?.Cancel();
            VisualStateManager.GoToState(this, "ShowState", false);
            VisualStateManager.GoToState(this, "RunState", false);
        }

        private void Stop()
        {
            _cts?.Cancel();
            // A fresh source for each Stop means only the latest Stop's delay can apply StopState.
            _cts = new CancellationTokenSource();
            StopRunWithDelayAsync(_cts.Token);
            VisualStateManager.GoToState(this, "HideState", false);
        }

        private async Task StopRunWithDelayAsync(CancellationToken token)
        {
            await Task.Delay(OpacityFadeDuration.TimeSpan).KeepContext();

            // A newer Start or Stop cancelled this delay, so StopState is skipped.
            if (token.IsCancellationRequested)
            {
                return;
            }

            VisualStateManager.GoToState(this, "StopState", false);
        }
    }
}
