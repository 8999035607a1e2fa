/*
 * Lists tutorial states; InProgress, ChecklistCompleted and Abandoned are aliases sharing values
 * 1, 2 and 3.
 */
namespace Luminar.DAM.Core.Enums
{
    public enum TutorialStateEnum
    {
        NotStarted = 0,
        Started = 1,
        Completed = 2,
        Skipped = 3,
        InProgress = Started,
        ChecklistCompleted = Completed,
        Abandoned = Skipped
    }
}
