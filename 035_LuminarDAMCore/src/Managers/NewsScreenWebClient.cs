using Common.Web.Interfaces;

namespace Luminar.DAM.Core.Managers;

/// <summary>
/// Takes the calls back of the news screen page from BaseWebClient.
/// </summary>
public class NewsScreenWebClient : BaseWebClient, INewsScreenWebClient
{
}
