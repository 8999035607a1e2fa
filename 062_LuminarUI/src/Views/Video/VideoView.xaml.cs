/*
 * Video player control. It starts playback on construction and rotates the picture by the angle
 * the view model reports. A 100 ms timer keeps a seek slider and a time label in step with
 * playback. When the user moves the slider, the player seeks. When the timer moves it, only the
 * label refreshes, and a flag set around the timer's update tells the two cases apart. A playback
 * failure stops the player and passes handling to the view model.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Common.Infrastructure.Logics.Loggers;
using Luminar.UI.ViewModels.Video;

namespace Luminar.UI.Views.Video
{
    public partial class VideoView : UserControl
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// This is true only while OnTimerTick writes the slider, so SliderValueChanged can tell
        /// timer updates from user seeks.
        /// </summary>
        private bool _updatingFromTimer;

        public static readonly DependencyProperty IsPlayingProperty =
            DependencyProperty.Register("IsPlaying", typeof(bool), typeof(VideoView), new PropertyMetadata(true));

        public bool IsPlaying
        {
            get => (bool)GetValue(IsPlayingProperty);
            set => SetValue(IsPlayingProperty, value);
        }

        public VideoView(System.ComponentModel.INotifyPropertyChanged dataContext)
        {
            InitializeComponent();
            DataContext = dataContext;

            // Every 100 ms the seek slider follows the playback position; the timer runs while
            // the view is loaded.
            _timer.Interval = TimeSpan.FromMilliseconds(100);
            _timer.Tick += OnTimerTick;
            _timer.Start();
            Loaded += (s, e) => _timer.Start();
            Unloaded += (s, e) => _timer.Stop();

            player.Volume = 1;

            ApplyRotateTransform();

            try
            {
                player.Play();
                IsPlaying = true;
            }
            catch (Exception e)
            {
                // A failure to play is only logged. Construction still finishes, and IsPlaying
                // keeps its default of true.
                Log.Warning("Couldn't play video file. " + e.Message, null);
            }
        }

        private void ApplyRotateTransform()
        {
            // Any data context other than a VideoViewModel gives an angle of 0 and leaves the
            // player untransformed.
            var angle = (DataContext as VideoViewModel)?.GetRotatedAngle() ?? 0;

            if (angle != 0)
            {
                var rotateTransform = new RotateTransform { Angle = angle };
                // A layout transform makes layout use the rotated bounds, so a 90 degree turn
                // swaps the space taken for width and height.
                player.LayoutTransform = rotateTransform;
            }
        }

        private void OnTimerTick(object? sender, EventArgs e)
        {
            // Setting the slider raises SliderValueChanged, which refreshes the time text.
            _updatingFromTimer = true;
            try
            {
                sliderSeek.Value = player.Position.TotalSeconds;
            }
            finally
            {
                _updatingFromTimer = false;
            }
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            player.Play();
            IsPlaying = true;
        }

        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            player.Pause();
            IsPlaying = false;
        }

        private void OnMediaOpened(object sender, RoutedEventArgs e)
        {
            sliderSeek.Minimum = 0;

            if (player.NaturalDuration.HasTimeSpan)
            {
                // Without a known duration, the slider keeps its earlier maximum.
                sliderSeek.Maximum = player.NaturalDuration.TimeSpan.TotalSeconds;
            }
        }

        private void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_updatingFromTimer)
            {
                // Only user moves seek. Writing the timer's own value back would set Position
                // again on every tick.
                player.Position = TimeSpan.FromSeconds(sliderSeek.Value);
            }
            // For example, 75 seconds is shown as 00:01:15.
            currentPosition.Text = player.Position.ToString(@"hh\:mm\:ss", CultureInfo.CurrentCulture);
        }

        private void OnMediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            try
            {
                // The handler is detached while it runs so that a failure raised by Stop or by the
                // view model's handler does not re-enter this method. The finally block reattaches
                // it, even after an early return or an exception.
                player.MediaFailed -= OnMediaFailed;
                player.Stop();

                if (DataContext is not VideoViewModel videoViewModel) return;

                videoViewModel.HandleVideoPlaybackError();
            }
            finally
            {
                player.MediaFailed += OnMediaFailed;
            }
        }
    }
}
