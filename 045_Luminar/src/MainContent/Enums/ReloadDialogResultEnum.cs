/*
 * Choices a reload dialog can return, with values 0 to 3 in declaration order.
 */
namespace Luminar.MainContent.Enums
{
	public enum ReloadDialogResultEnum
	{
		RemoveCurrentState = 0,
		RemoveAllStates,
		MoveImageToTrash,
		CloseApp
	}
}
