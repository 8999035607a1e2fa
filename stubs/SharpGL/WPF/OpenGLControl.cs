// Stand-in for SharpGL's WPF OpenGL control. It is a renderer, so this stand-in is a plain
// control that takes the place of the GL surface in the layout and draws nothing.
using System.Windows.Controls;

namespace SharpGL.WPF
{
    public class OpenGLControl : UserControl
    {
    }
}
