using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Controls
{
    /// <summary>
    /// An expander that scrolls itself into view in the scroll viewer that holds it: the whole
    /// expander, or only its header (the right panel's tool groups and tools).
    /// </summary>
    public class AutoScrolledExpander : Expander
    {
        public void AutoBringIntoView()
        {
            BringIntoView();
        }

        public void AutoBringHeaderIntoView()
        {
            // The expander's template names its header "HeaderSite"; without a template the whole
            // expander is brought into view.
            double height = GetTemplateChild("HeaderSite") is FrameworkElement header ? header.ActualHeight : ActualHeight;
            BringIntoView(new Rect(0, 0, ActualWidth, height));
        }
    }
}
