using System;
using System.Windows;
using System.Windows.Controls;
using Common.WebBrowser.ViewModels;

namespace Common.WebBrowser.Views
{
    /// <summary>
    /// The control that the program's web pages are shown in, over the page's web view model (its
    /// data context). The browser that would draw them is not part of this build, so the control
    /// shows nothing; it tells its owner when the page asks to close.
    /// </summary>
    public class WebControl : UserControl
    {
        public WebControl()
        {
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// The page asked to close its window.
        /// </summary>
        public event EventHandler CloseRequested;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is WebViewModel oldPage)
                oldPage.CloseRequested -= OnCloseRequested;

            if (e.NewValue is WebViewModel page)
                page.CloseRequested += OnCloseRequested;
        }

        private void OnCloseRequested()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
