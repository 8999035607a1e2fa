using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Operations;
using Luminar.DAM.Core.Operations.LastSyncAt;
using Luminar.DAM.Core.Operations.Resources;
using Luminar.DAM.Core.Operations.States;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The catalogue database: the DB operations are queued and run one at a time on the open
    /// context, the more urgent first and those of one priority in the order given.
    /// </summary>
    public class DBManager : IDBManager
    {
        private readonly DBContext _context;
        private readonly PriorityQueue<Action, (int Priority, long Sequence)> _queue = new PriorityQueue<Action, (int, long)>();
        private readonly List<TaskCompletionSource> _idleWaiters = new List<TaskCompletionSource>();
        private long _sequence;
        private bool _isRunning;

        public DBManager(DBContext context)
        {
            _context = context;
        }

        public IDAMCatalogPathsProvider CatalogPathsProvider => _context.CatalogPathsProvider;

        public bool IsCatalogCreatedInCurrentSession => _context.IsCatalogCreatedInCurrentSession;

        #region Queue

        /// <summary>
        /// Queues the operation; the task gives its result, or what it threw.
        /// </summary>
        public Task<T> ExecuteAsync<T>(DBOperation<T> operation, SubPriorityEnum priority = SubPriorityEnum.NormalPriority)
        {
            return ExecuteAsync(operation.Execute, priority);
        }

        private Task<T> ExecuteAsync<T>(Func<DBContext, T> operation, SubPriorityEnum priority = SubPriorityEnum.NormalPriority)
        {
            TaskCompletionSource<T> completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_queue)
            {
                _queue.Enqueue(() =>
                {
                    try
                    {
                        completion.SetResult(operation(_context));
                    }
                    catch (Exception e)
                    {
                        completion.SetException(e);
                    }
                }, ((int)priority, _sequence++));
                if (!_isRunning)
                {
                    _isRunning = true;
                    Task.Run(RunQueue);
                }
            }
            return completion.Task;
        }

        /// <summary>
        /// Runs a call that its caller waits for, after what is queued before it.
        /// </summary>
        private T Execute<T>(Func<DBContext, T> operation)
        {
            return ExecuteAsync(operation, SubPriorityEnum.HighPriority).GetAwaiter().GetResult();
        }

        private void RunQueue()
        {
            while (true)
            {
                Action next;
                lock (_queue)
                {
                    if (!_queue.TryDequeue(out next, out _))
                    {
                        _isRunning = false;
                        _idleWaiters.ForEach(x => x.SetResult());
                        _idleWaiters.Clear();
                        return;
                    }
                }
                next();
            }
        }

        public Task WaitDBOperationsAsync()
        {
            lock (_queue)
            {
                if (!_isRunning)
                {
                    return Task.CompletedTask;
                }
                TaskCompletionSource waiter = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                _idleWaiters.Add(waiter);
                return waiter.Task;
            }
        }

        #endregion

        #region Catalog

        public Task<OpenCatalogResult> LoadCatalogAsync(string catalogFilePath, string previewDBPath)
        {
            return ExecuteAsync(context =>
            {
                OpenResultEnum result = context.Open(catalogFilePath, previewDBPath);
                return new OpenCatalogResult(result == OpenResultEnum.OK, catalogFilePath, result == OpenResultEnum.FAILED);
            }, SubPriorityEnum.HighPriority);
        }

        public void CloseDBContext()
        {
            Execute(context =>
            {
                context.Close();
                return true;
            });
        }

        public int GetDBMajorVersion(string path)
        {
            return DBContext.GetDBMajorVersion(path);
        }

        public void SetDBMajorVersion(string path)
        {
            _context.SetDBMajorVersion(path);
        }

        public void Dispose()
        {
            _context.Dispose();
        }

        #endregion

        #region Images

        public List<IDBImageWrapper> AddImagesToFolder(List<AddNewImageArgs> images, DBRefFolderWrapper refFolder, DBPathWrapper path)
        {
            return Execute(context => context.AddImagesToFolder(images, refFolder, path));
        }

        public void ChangeImagesFolderSync(IEnumerable<IDAMImageModel> images, FolderPathModel folderPath)
        {
            Execute(context =>
            {
                context.ChangeImagesFolder(images.Select(x => x.DBImage), folderPath.DBPath);
                return true;
            });
        }

        public Task<bool> SetImagesMetadata(IEnumerable<SetImageExivDTO> imageExifs, SubPriorityEnum priority)
        {
            return ExecuteAsync(new SetImagesExivAttributesOperation(imageExifs.ToList()), priority);
        }

        public Task<bool> SetImageMetadata(IDBImageWrapper image, DBExivImgAttribWrapper exivAttributes)
        {
            return ExecuteAsync(new SetImagesExivAttributesOperation(new SetImageExivDTO(image, exivAttributes).ToSingleItemList()));
        }

        public void UpdateImagesAttributes(IEnumerable<IDBUserImgAttribWrapper> attributes)
        {
            ExecuteAsync(context =>
            {
                context.UpdateImagesAttributes(attributes);
                return true;
            }).DontAwaitLogError();
        }

        public void SetLowPriorityImagesAttributes(IEnumerable<IDBUserImgAttribWrapper> attributes, IAttributeValue<int> value)
        {
            ExecuteAsync(context =>
            {
                context.SetImagesAttribute(attributes, value);
                return true;
            }, SubPriorityEnum.LowPriority).DontAwaitLogError();
        }

        #endregion

        #region History states and resources

        public Task<IDBImageStateWrapper> GetCurrentImageStateAsync(IDAMImageModel image)
        {
            return ExecuteAsync(context => context.GetCurrentImageState(image.DBImage));
        }

        public Task<List<DBResourceWrapper>> GetResourcesByHistoryStateIDAsync(long stateId)
        {
            return ExecuteAsync(context => context.GetResourcesByHistoryStateID(stateId));
        }

        /// <summary>
        /// Creates a state of this catalogue (no cloud id) and the resources it uses.
        /// </summary>
        public Task<IDBImageStateWrapper> CreateImageStateAsync(string name, string data, string hash, string guid, bool isOriginal, string stateVersion, string cropInfo, long imageOrientation, IEnumerable<OSPath> resources)
        {
            return ExecuteAsync(context =>
            {
                IDBImageStateWrapper state = context.CreateImageState(guid, name, data, hash, isOriginal, stateVersion, cropInfo, imageOrientation, null, 0, 0, 0);
                List<Resource> stateResources = resources?.Select(x => new Resource(x, null, 0, 0, 0)).ToList();
                if (stateResources.HasItems())
                {
                    context.BindStateWithResources(state, context.CreateResources(stateResources));
                }
                return state;
            });
        }

        public async Task<List<IDBImageStateWrapper>> CreateImageStatesAsync(IEnumerable<IDBImageStateData> states)
        {
            IEnumerable<Task<IDBImageStateWrapper>> created = states.Select(x => ExecuteAsync(new CreateImageStateWithCloudInfoOperation(x.Guid, x.Name, x.Data, x.Hash, x.IsOriginal, x.StateVersion, x.CropInfo, x.ImageOrientation, x.ResourcesIds, x.CloudId, x.UpdatedAt, x.DeletedAt, x.SyncStatus))).ToList();
            return (await Task.WhenAll(created)).ToList();
        }

        public Task<List<DBResourceWrapper>> CreateResourcesAsync(IEnumerable<Resource> resources)
        {
            return ExecuteAsync(new CreateResourcesWithCloudInfoOperation(resources.ToList()));
        }

        public Task SetImagesStatesAsync(IEnumerable<IDAMImageModel> images)
        {
            return ExecuteAsync(new SetBatchImagesStatesOperation(images));
        }

        public Task<IDBImageStateWrapper> GetImageStateByCloudIdAsync(string cloudId)
        {
            return ExecuteAsync(new GetImageStateByCloudIdOperation(cloudId));
        }

        public Task SetStateCloudInfoAsync(IDBImageStateWrapper state, long updatedAt, long deletedAt, int syncStatus)
        {
            return ExecuteAsync(new SetStateCloudInfoOperation(state, updatedAt, deletedAt, syncStatus));
        }

        public Task<DBResourceWrapper> GetResourceByCloudIdAsync(string cloudId)
        {
            return ExecuteAsync(new GetResourceByCloudIdOperation(cloudId));
        }

        public Task SetResourceCloudInfoAsync(DBResourceWrapper resource, long updatedAt, long deletedAt, int syncStatus)
        {
            return ExecuteAsync(new SetResourceCloudInfoOperation(resource, updatedAt, deletedAt, syncStatus));
        }

        public List<IDBImageStateWrapper> GetCloudSyncDanglingImageStates()
        {
            return Execute(new GetCloudSyncDanglingImageStatesOperation().Execute);
        }

        public void ClearCloudSyncDanglingStates()
        {
            Execute(new ClearCloudSyncDanglingImageStatesOperation().Execute);
        }

        public List<DBResourceWrapper> GetCloudSyncDanglingResources()
        {
            return Execute(new GetCloudSyncDanglingResourcesOperation().Execute);
        }

        public void ClearCloudSyncDanglingResources()
        {
            Execute(new ClearCloudSyncDanglingResourcesOperation().Execute);
        }

        #endregion

        #region Cloud sync

        public Task<long> GetLastSyncAtAsync(CloudSyncType type)
        {
            return ExecuteAsync(new GetLastSyncAtOperation(type.GetDescription()));
        }

        public Task SetLastSyncAtAsync(CloudSyncType type, long value)
        {
            return ExecuteAsync(new SetLastSyncAtOperation(type.GetDescription(), value));
        }

        #endregion
    }
}
