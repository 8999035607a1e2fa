using System;
using Common.Web.Interfaces;

namespace Luminar.DAM.Core.Managers;

/// <summary>
/// Bridge client for the membership page that forwards its token-refresh request as an event.
/// </summary>
public class MembershipWebClient : BaseWebClient, IMembershipWebClient
{
	public event Action RefreshMedusaTokenRequested;

	public void HandleRefreshMedusaToken()
	{
		RefreshMedusaTokenRequested?.Invoke();
	}
}
