using System;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// The object a web page in the program's browser calls back: its size, links, web views and
    /// pop-up closing.
    /// </summary>
    public interface IWebClient
    {
        event Action<int, int> SetBrowserSize;

        event Action<string> OpenWebview;

        event Action<string> ClosePopup;

        void HandleSetBrowserSize(int width, int height);

        void OpenUrl(string url);

        void HandleOpenWebview(string url);

        void HandleClosePopup(string param);
    }
}
