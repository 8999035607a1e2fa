/*
 * Connects a browser host to its listeners: each Handle method raises the matching event with its
 * arguments and does nothing when no handler is subscribed, while OpenUrl passes the address to
 * UrlManager with both flags false.
 */
using System;
using Common.Infrastructure.Logics;
using Common.Web.Interfaces;

namespace Luminar.DAM.Core.Managers
{
    public class BaseWebClient : IWebClient
    {
        public event Action<int, int> SetBrowserSize;
        public event Action<string> OpenWebview;
        public event Action<string> ClosePopup;

        public void HandleSetBrowserSize(int width, int height)
        {
            SetBrowserSize?.Invoke(width, height);
        }

        public void OpenUrl(string url)
        {
            UrlManager.OpenUrl(url, false, false);
        }

        public void HandleOpenWebview(string url)
        {
            OpenWebview?.Invoke(url);
        }

        public void HandleClosePopup(string param)
        {
            ClosePopup?.Invoke(param);
        }
    }
}
