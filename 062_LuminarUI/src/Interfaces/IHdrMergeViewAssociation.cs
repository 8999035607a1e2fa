namespace Luminar.UI.Interfaces
{
	/// <summary>
	/// Registers the HDR merge wizard's views under their navigation keys.
	/// </summary>
	public interface IHdrMergeViewAssociation : IViewAssociation
	{
	}
}
