using Common.Web.Interfaces;

namespace Luminar.DAM.Core.Managers;

/// <summary>
/// Takes the calls back of the web pages (portfolio) site from BaseWebClient.
/// </summary>
public class WebPagesWebClient : BaseWebClient, IWebPagesWebClient
{
}
