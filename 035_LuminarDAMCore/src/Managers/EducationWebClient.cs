/*
 * Forwards token refresh requests to RefreshMedusaTokenRequested subscribers and adds nothing else
 * to BaseWebClient.
 */
using System;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;

namespace Luminar.DAM.Core.Managers;

public class EducationWebClient : BaseWebClient, IEducationWebClient
{
	public event Action RefreshMedusaTokenRequested;

	public void HandleRefreshMedusaToken()
	{
		RefreshMedusaTokenRequested?.Invoke();
	}
}
