namespace Common.Login.Interfaces
{
    /// <summary>
    /// What an account web page's script calls back: pop-up pages, its size, going back and links
    /// that open in the user's own browser.
    /// </summary>
    public interface IEvderiaWebClient
    {
        void ClosePopup(string param);

        void OpenWebview(string url);

        void GetWindowSize(string param);

        void NavigateBack();

        void OpenUrlInWebBrowser(string url);
    }
}
