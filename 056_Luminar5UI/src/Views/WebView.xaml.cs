/*
 * Hosts a web page bound to the view model passed into the constructor. Navigation into and out of
 * the view is forwarded to that view model when it implements INavigateAwareAsync. The preview key
 * handler marks every key except Escape and Enter as handled. Focus moves to FocusHack whenever
 * its visibility changes. Both handlers attached in the constructor are detached on unload.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Luminar5.Core.Templates.Navigation;

namespace Luminar5.UI.Views
{
    /// <summary>
    /// Логика взаимодействия для WebView.xaml
    /// </summary>
    public partial class WebView : IView
    {
        public WebView(INotifyPropertyChanged dataContext)
        {
            InitializeComponent();
            Unloaded += OnUnloaded;
            FocusHack.IsVisibleChanged += OnIsVisibleChanged;
            DataContext = dataContext;
        }

        /// <summary>
        /// The web pages shown here build and let go of their page asynchronously.
        /// </summary>
        Task IView.OnNavigateToAsync()
        {
            return (DataContext as INavigateAwareAsync)?.OnNavigateToAsync() ?? Task.CompletedTask;
        }

        /// <summary>
        /// This method is synchronous, so the leave task is handed to DontAwaitLogError instead of
        /// being awaited.
        /// </summary>
        void IView.OnNavigateFrom()
        {
            (DataContext as INavigateAwareAsync)?.OnNavigateFromAsync().DontAwaitLogError();
        }

        private void WebView_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape && e.Key != Key.Enter)
                e.Handled = true;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FocusHack.Focus();
        }

        /// <summary>
        /// It also unsubscribes itself, and the handlers are added only in the constructor, so they
        /// stay detached if the view is loaded again.
        /// </summary>
        private new void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;
            FocusHack.IsVisibleChanged -= OnIsVisibleChanged;
        }
    }
}
