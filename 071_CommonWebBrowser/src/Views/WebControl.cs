using System.Windows.Controls;

namespace Common.WebBrowser.Views
{
    /// <summary>
    /// The control that the program's web pages are shown in. The browser that would draw them is
    /// not part of this build, so the control shows nothing.
    /// </summary>
    public class WebControl : UserControl
    {
    }
}
