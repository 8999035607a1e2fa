using System.Windows.Input;

namespace Common.MVVM.Helper
{
    /// <summary>
    /// The state of the keyboard's modifier keys while a pointer gesture runs.
    /// </summary>
    public static class InputCaptureHelper
    {
        public static bool IsShiftKeyPressed() =>
            Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
    }
}
