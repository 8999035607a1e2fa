/*
 * Lists the four results a reload dialog can hand back to its caller.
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
