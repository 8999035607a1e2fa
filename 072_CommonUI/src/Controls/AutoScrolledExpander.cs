using System;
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
        /// <summary>
        /// Raised when the expander has brought itself or its header into view.
        /// </summary>
        public event Action AutoScrollFinished;

        public void AutoBringIntoView()
        {
            BringIntoView();
            AutoScrollFinished?.Invoke();
        }

        public void AutoBringHeaderIntoView()
        {
            // The expander's template names its header "HeaderSite"; without a template the whole
            // expander is brought into view.
            double height = GetTemplateChild("HeaderSite") is FrameworkElement header ? header.ActualHeight : ActualHeight;
            BringIntoView(new Rect(0, 0, ActualWidth, height));
            AutoScrollFinished?.Invoke();
        }
    }
}
