using System;
using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.MVVM;
using Common.Web.Interfaces;

namespace Common.WebBrowser.ViewModels
{
    /// <summary>
    /// The state of an embedded web page: its address and back history, the size the page asks
    /// for, a pop-up page, and whether the internet can be reached.
    /// </summary>
    public class WebViewModel : ObservableItem
    {
        private readonly IInternetConnectionMonitor _connectionMonitor;
        private readonly IDispatcher _dispatcher;
        private readonly Stack<string> _history = new Stack<string>();

        private string _browserUri;
        private string _popupUri;
        private int _width;
        private int _height;
        private bool _isConnected;
        private bool _isNavigationEnabled = true;

        public WebViewModel(IWebBrowserSettings settings,
                            ISpecialWebHelper specialWebHelper,
                            IInternetConnectionMonitor connectionMonitor,
                            IDispatcher dispatcher)
        {
            Settings = settings;
            SpecialWebHelper = specialWebHelper;
            _connectionMonitor = connectionMonitor;
            _dispatcher = dispatcher;
            _browserUri = settings?.BrowserUri;
            _isConnected = connectionMonitor?.IsConnected ?? false;

            if (_connectionMonitor != null)
                _connectionMonitor.ConnectionStatusChanged += OnConnectionStatusChanged;
        }

        /// <summary>
        /// Raised with whether the page can go back.
        /// </summary>
        public event Action<bool> CanGoBackUpdated;

        /// <summary>
        /// A back step was asked for while the page's own navigation is switched off; the owner
        /// decides what going back means.
        /// </summary>
        public event Action NavigateBackRequested;

        /// <summary>
        /// The page asked to close the window that shows it; the control showing the page passes
        /// it on to its owner.
        /// </summary>
        public event Action CloseRequested;

        public IWebBrowserSettings Settings { get; }

        protected ISpecialWebHelper SpecialWebHelper { get; }

        /// <summary>
        /// The page shown; a new address keeps the one before in the back history.
        /// </summary>
        public string BrowserUri
        {
            get => _browserUri;
            set
            {
                var previous = _browserUri;
                if (!SetProperty(ref _browserUri, value))
                    return;

                if (Settings != null)
                    Settings.BrowserUri = value;

                if (!string.IsNullOrEmpty(previous))
                {
                    _history.Push(previous);
                    CanGoBackUpdated?.Invoke(true);
                }
            }
        }

        public bool CanGoBack => _history.Count > 0;

        /// <summary>
        /// The page opened over this one; null when none is.
        /// </summary>
        public string PopupUri
        {
            get => _popupUri;
            private set => SetProperty(ref _popupUri, value);
        }

        public int Width
        {
            get => _width;
            private set => SetProperty(ref _width, value);
        }

        public int Height
        {
            get => _height;
            private set => SetProperty(ref _height, value);
        }

        /// <summary>
        /// Whether the page has told its size, which it does once it has loaded.
        /// </summary>
        public bool HasSize => Width > 0 && Height > 0;

        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        public void SetBrowserSize(int width, int height)
        {
            Width = width;
            Height = height;
            RaisePropertyChanged(nameof(HasSize));
        }

        public void OpenWebview(string url)
        {
            PopupUri = url;
        }

        public void CloseWebview(string param)
        {
            PopupUri = null;
        }

        /// <summary>
        /// Goes back to the page before; with the page's navigation switched off the owner is asked
        /// instead.
        /// </summary>
        public void NavigateBack()
        {
            if (!_isNavigationEnabled)
            {
                NavigateBackRequested?.Invoke();
                return;
            }

            if (_history.Count == 0)
                return;

            SetProperty(ref _browserUri, _history.Pop(), nameof(BrowserUri));
            if (Settings != null)
                Settings.BrowserUri = _browserUri;
            CanGoBackUpdated?.Invoke(CanGoBack);
        }

        public void SetNavigationSetting(bool isNavigationEnabled)
        {
            _isNavigationEnabled = isNavigationEnabled;
        }

        /// <summary>
        /// Loads the page shown again.
        /// </summary>
        public void ReloadPage()
        {
            RaisePropertyChanged(nameof(BrowserUri));
        }

        /// <summary>
        /// Asks the window that shows the page to close.
        /// </summary>
        public void CloseWindow()
        {
            CloseRequested?.Invoke();
        }

        /// <summary>
        /// Lets the browser go: no page, history or pop-up is kept and connection changes are no
        /// longer followed.
        /// </summary>
        public void DisposeBrowser()
        {
            DetachConnectionMonitor();
            _history.Clear();
            PopupUri = null;
        }

        public void DetachConnectionMonitor()
        {
            if (_connectionMonitor != null)
                _connectionMonitor.ConnectionStatusChanged -= OnConnectionStatusChanged;
        }

        private void OnConnectionStatusChanged(bool isAvailable)
        {
            _dispatcher.BeginInvoke(() => IsConnected = isAvailable);
        }
    }
}
