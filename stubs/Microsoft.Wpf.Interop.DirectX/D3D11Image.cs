// Stand-in for the WPF DirectX interop's D3D11Image, a renderer: it keeps its owner window,
// creates no Direct3D device and draws nothing.
using System;
using System.Windows.Interop;

namespace Microsoft.Wpf.Interop.DirectX
{
    public class D3D11Image : D3DImage
    {
        public IntPtr WindowOwner { get; set; }

        public void SetPixelSize(int pixelWidth, int pixelHeight)
        {
        }

        public void Render(Action<IntPtr> render)
        {
        }

        public void Erase()
        {
        }
    }
}
