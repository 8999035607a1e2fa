using System.Windows.Controls;
using Common.Core.Interfaces;
using SharpGL.WPF;

namespace Common.GLImageView.UserControls
{
    /// <summary>
    /// The GL surface of the image view, drawing the images of the render manager it is given.
    /// </summary>
    public class GLImageControl : UserControl
    {
        public GLImageControl()
        {
            Content = new OpenGLControl();
        }

        public IRenderManager RenderManager { get; private set; }

        public void SetRenderManager(IRenderManager renderManager)
        {
            RenderManager = renderManager;
        }
    }
}
