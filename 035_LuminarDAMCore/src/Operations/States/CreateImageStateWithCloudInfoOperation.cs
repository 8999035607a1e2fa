/*
 * Creates an image state record together with its cloud sync metadata, then links it to existing
 * resources identified by cloud id. Execute first creates the state and then, if there are
 * resource cloud ids, binds them to the returned state. Binding needs that state object, so the
 * two steps cannot be swapped. The state is returned whether or not binding happens.
 */
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;
using System.Collections.Generic;

namespace Luminar.DAM.Core.Operations.States
{
    internal class CreateImageStateWithCloudInfoOperation : DBOperation<IDBImageStateWrapper>
    {
        internal string Guid { get; }
        internal string Name { get; }
        internal string Data { get; }
        internal IEnumerable<string> ResourcesCloudIds { get; }
        internal string Hash { get; }
        internal string StateVersion { get; }
        internal string CropInfo { get; }
        private long ImageOrientation { get; }
        internal bool IsOriginal { get; }
        internal string CloudId { get; }
        internal long UpdatedAt { get; }
        internal long DeletedAt { get; }
        internal int SyncStatus { get; }

        internal CreateImageStateWithCloudInfoOperation(string guid, string name, string data, string hash, bool isOriginal, string stateVersion, string cropInfo, long imageOrientation, IEnumerable<string> resourcesCloudIds, string cloudId, long updatedAt, long deletedAt, int syncStatus)
        {
            Guid = guid;
            Name = name;
            // A null data or hash is stored as an empty string; the other strings, including
            // CloudId and StateVersion, are passed on unchanged, even when null.
            Data = data ?? string.Empty;
            ResourcesCloudIds = resourcesCloudIds;
            Hash = hash ?? string.Empty;
            IsOriginal = isOriginal;
            StateVersion = stateVersion;
            CropInfo = cropInfo;
            ImageOrientation = imageOrientation;
            CloudId = cloudId;
            UpdatedAt = updatedAt;
            DeletedAt = deletedAt;
            SyncStatus = syncStatus;
        }

        public override IDBImageStateWrapper Execute(DBContext operationManager)
        {
            var state = operationManager.CreateImageState(Guid, Name, Data, Hash, IsOriginal, StateVersion, CropInfo, ImageOrientation, CloudId, UpdatedAt, DeletedAt, SyncStatus);
            // Binding is skipped when HasItems reports no items for the cloud id sequence.
            if (ResourcesCloudIds.HasItems())
            {
                operationManager.BindStateWithResources(state, ResourcesCloudIds);
            }

            return state;
        }
    }
}
