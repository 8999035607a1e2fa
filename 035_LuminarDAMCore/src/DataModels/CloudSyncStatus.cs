namespace Luminar.DAM.Core.DataModels;

/// <summary>
/// Represents the synchronization state of a catalog entity relative to the cloud.
/// </summary>
/// <remarks>
/// This status is used to track whether local changes to an entity
/// have been successfully reflected in the remote catalog, are pending upload, or
/// encountered an error during synchronization.
/// </remarks>
public enum CloudSyncStatus
{
    /// <summary>
    /// No cloud synchronization state is associated with the entity.
    /// </summary>
    None = 0,

    /// <summary>
    /// The entity has been created locally and is pending synchronization to the cloud.
    /// </summary>
    PendingCreate,

    /// <summary>
    /// The entity has been modified locally and is pending synchronization to the cloud.
    /// </summary>
    PendingUpdate,

    /// <summary>
    /// The entity is fully synchronized with the cloud catalog.
    /// </summary>
    Synced,

    /// <summary>
    /// The name the cloud import gives the synchronized state.
    /// </summary>
    IsSynchronized = Synced,

    /// <summary>
    /// An error occurred while attempting to synchronize the entity with the cloud.
    /// </summary>
    SyncError
}
