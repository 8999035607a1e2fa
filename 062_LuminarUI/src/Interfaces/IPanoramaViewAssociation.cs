namespace Luminar.UI.Interfaces
{
	/// <summary>
	/// Registers the panorama wizard's views under their navigation keys.
	/// </summary>
	public interface IPanoramaViewAssociation : IViewAssociation
	{
	}
}
