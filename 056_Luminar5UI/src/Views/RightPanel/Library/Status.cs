/*
 * Lists five library statuses; Default comes first, so it is the enum's zero value.
 */
namespace Luminar5.UI.Views.RightPanel.Library
{
    public enum Status
    {
        Default,
        Queuing,
        RemovingAll,
        Merging,
        Shifting
    }
}
