/*
 * Lists the states a sync service can be in: idle, syncing or cancelled.
 */
namespace Luminar.DAM.Core.DataModels
{
    public enum SyncServiceState
    {
        Idle,
        Syncing,
        Cancelled
    }
}
