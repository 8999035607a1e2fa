// Stand-in for LottieSharp's animation view: a renderer, not rebuilt here. It takes its place in the
// layout and plays nothing.
using System.Windows.Controls;

namespace LottieSharp.WPF
{
    public class LottieAnimationView : UserControl
    {
    }
}
