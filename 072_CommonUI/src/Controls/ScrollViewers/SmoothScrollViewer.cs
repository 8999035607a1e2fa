using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Common.UI.Controls.ScrollViewers
{
    /// <summary>
    /// A scroll viewer that can keep scrolling vertically on its own (while a drag waits at a list's
    /// edge) until it is stopped or reaches the end.
    /// </summary>
    public class SmoothScrollViewer : ScrollViewer
    {
        private const double StepPixels = 4;

        private readonly DispatcherTimer _timer;

        private int _direction;

        public SmoothScrollViewer()
        {
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(16) };
            _timer.Tick += OnTick;
        }

        /// <summary>
        /// Scrolls on, up for a negative direction and down for a positive one.
        /// </summary>
        public void RunInfiniteScroll(int direction)
        {
            _direction = Math.Sign(direction);
            if (_direction == 0)
            {
                StopInfiniteScroll();
            }
            else if (!_timer.IsEnabled)
            {
                _timer.Start();
            }
        }

        public void StopInfiniteScroll()
        {
            _timer.Stop();
        }

        private void OnTick(object sender, EventArgs e)
        {
            double offset = VerticalOffset + _direction * StepPixels;
            if (offset <= 0 || offset >= ScrollableHeight)
            {
                StopInfiniteScroll();
            }

            ScrollToVerticalOffset(Math.Clamp(offset, 0, ScrollableHeight));
        }
    }
}
