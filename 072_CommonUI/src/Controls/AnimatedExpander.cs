using System;
using System.Windows.Controls;

namespace Common.UI.Controls
{
    /// <summary>
    /// The expander that wraps a tool's controls in the right panel (the upscale and photo
    /// restoration tools, the filters); it opens and closes its content as an expander does, and
    /// scrolls itself into view.
    /// </summary>
    public class AnimatedExpander : AutoScrolledExpander
    {
        /// <summary>
        /// Raised once the expander has opened.
        /// </summary>
        public event Action ExpandFinished;

        protected override void OnExpanded()
        {
            base.OnExpanded();
            ExpandFinished?.Invoke();
        }
    }
}
