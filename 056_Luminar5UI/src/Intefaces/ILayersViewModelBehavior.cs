/*
 * Declares a single layer-merging operation for layers view model behaviors.
 */
namespace Luminar5.UI.Intefaces
{
	public interface ILayersViewModelBehavior
	{
		void MergeLayers();
	}
}
