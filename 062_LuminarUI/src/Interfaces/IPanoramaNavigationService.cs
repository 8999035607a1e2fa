namespace Luminar.UI.Interfaces
{
	/// <summary>
	/// Navigation service for the panorama wizard's steps.
	/// </summary>
	public interface IPanoramaNavigationService : INavigationService
	{
	}
}
