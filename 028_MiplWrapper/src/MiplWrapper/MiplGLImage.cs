namespace MiplWrapper
{
    /// <summary>
    /// A rendered image held as a texture for the GL image view; the view that draws it owns it.
    /// </summary>
    public class MiplGLImage
    {
    }
}
