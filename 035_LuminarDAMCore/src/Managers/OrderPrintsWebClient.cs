/*
 * Relays two requests, token refresh and closing the printing lab, to subscribers as events; with
 * no subscriber, each Handle method does nothing.
 */
using System;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;

namespace Luminar.DAM.Core.Managers;

public class OrderPrintsWebClient : BaseWebClient, IOrderPrintsWebClient
{
	public event Action RefreshMedusaTokenRequested;
	public event Action ClosePrintingLabRequested;

	public void HandleRefreshMedusaToken()
	{
		RefreshMedusaTokenRequested?.Invoke();
	}

	public void HandleClosePrintingLab()
	{
		ClosePrintingLabRequested?.Invoke();
	}
}
