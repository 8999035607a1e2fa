// Stand-in for SharpGL's OpenGL context, which the program keeps one of. SharpGL is a renderer: this
// stand-in holds no GL context.
namespace SharpGL.WPF
{
    public class OpenGLContext
    {
    }
}
