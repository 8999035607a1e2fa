using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace Common.MVVM.Helper
{
    /// <summary>
    /// Tells a double tap on a touch screen: a touch that follows the last one within the system's
    /// double-click time and near its place. The second tap ends the pair, so a third starts anew.
    /// </summary>
    public class TapHelper
    {
        /// <summary>
        /// How far, in device-independent pixels, the second tap may land from the first.
        /// </summary>
        private const double MaxTapDistance = 20;

        private bool _hasLastTap;
        private int _lastTapTimestamp;
        private Point _lastTapPosition;

        public bool IsDoubleTap(TouchEventArgs e)
        {
            var position = e.GetTouchPoint(null).Position;
            var isDoubleTap = _hasLastTap
                && unchecked(e.Timestamp - _lastTapTimestamp) <= GetDoubleClickTime()
                && (position - _lastTapPosition).Length <= MaxTapDistance;

            _hasLastTap = !isDoubleTap;
            _lastTapTimestamp = e.Timestamp;
            _lastTapPosition = position;

            return isDoubleTap;
        }

        [DllImport("user32.dll")]
        private static extern uint GetDoubleClickTime();
    }
}
