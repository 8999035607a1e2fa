/*
 * Reload dialog outcomes; the members take the implicit values 0 to 3 in declaration order.
 */
namespace Luminar.UI.Enums
{
	public enum ReloadDialogResultEnum
	{
		RemoveCurrentState,
		RemoveAllStates,
		MoveImageToTrash,
		CloseApp
	}
}
