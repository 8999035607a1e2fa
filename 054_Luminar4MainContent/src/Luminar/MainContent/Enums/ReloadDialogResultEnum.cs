/*
 * Lists the four choices a reload dialog can return.
 */
namespace Luminar.MainContent.Enums
{
    public enum ReloadDialogResultEnum
    {
        RemoveCurrentState,
        RemoveAllStates,
        MoveImageToTrash,
        CloseApp
    }
}
