namespace Common.Web.Interfaces
{
    /// <summary>
    /// The news screen page's calls back.
    /// </summary>
    public interface INewsScreenWebClient : IWebClient
    {
    }
}
