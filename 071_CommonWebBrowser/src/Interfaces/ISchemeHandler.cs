namespace Common.WebBrowser.Interfaces
{
    /// <summary>
    /// Tells the web browser which scheme serves the program's own pages, and from where.
    /// </summary>
    public interface ISchemeHandler
    {
        IEmbeddedResourceSchemeInfo GetEmbeddedResourceSchemeInfo();
    }
}
