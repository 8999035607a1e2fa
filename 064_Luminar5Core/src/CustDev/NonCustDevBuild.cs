/*
 * ICustDev variant that does no key check and always lets the app start.
 */
using Common.Infrastructure.Interfaces;

namespace Luminar5.Core.CustDev;

public class NonCustDevBuild : ICustDev
{
	public bool CanRunApp()
	{
		return true;
	}
}
