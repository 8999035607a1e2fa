/*
 * Runs one FileSystemWatcher per watched folder, its whole tree included, and collects created and
 * deleted paths into two sets. Each change restarts a one-shot timer. When the timer fires after a
 * quiet second, the sets are emptied into one ItemsChangedArgs, which is scheduled at low priority
 * on the task manager. Paths the IgnorePathsProvider rejects never enter the sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Models.FilesWatcher.EventArgs;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Watches the folders added to the catalogue on disk. The files and folders created and
    /// deleted in one are told together once the folder has been quiet a moment; the paths the
    /// program writes itself are passed over.
    /// </summary>
    public class FileSystemManager : IDisposable
    {
        private static readonly TimeSpan QuietPeriod = TimeSpan.FromSeconds(1);

        private readonly IgnorePathsProvider _ignorePathsProvider;
        private readonly ITaskManager _taskManager;
        private readonly Dictionary<FolderNodeModel, FolderWatch> _watches = new Dictionary<FolderNodeModel, FolderWatch>();

        public FileSystemManager(IgnorePathsProvider ignorePathsProvider, ITaskManager taskManager)
        {
            _ignorePathsProvider = ignorePathsProvider;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Files or folders were created or deleted in a folder watched.
        /// </summary>
        internal event Action<ItemsChangedArgs> ItemsChanged;

        public void StartWatching(FolderNodeModel refFolder)
        {
            lock (_watches)
            {
                // A folder already watched or missing from disk is skipped, so repeated calls
                // never create a second watcher for it.
                if (_watches.ContainsKey(refFolder) || !Directory.Exists(refFolder.Path))
                {
                    return;
                }
                _watches[refFolder] = new FolderWatch(this, refFolder);
            }
        }

        public void StopWatching(FolderNodeModel refFolder)
        {
            lock (_watches)
            {
                if (_watches.Remove(refFolder, out FolderWatch watch))
                {
                    watch.Dispose();
                }
            }
        }

        public void Stop()
        {
            lock (_watches)
            {
                // ToList copies the watches before disposing them, and the dictionary is then
                // emptied so later StartWatching calls can watch again.
                _watches.Values.ToList().ForEach(x => x.Dispose());
                _watches.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void RaiseItemsChanged(ItemsChangedArgs args)
        {
            // Copied to a local, so the handler that was checked for null is the one scheduled,
            // even if subscribers change meanwhile.
            Action<ItemsChangedArgs> itemsChanged = ItemsChanged;
            if (itemsChanged != null)
            {
                _taskManager.Schedule(() => itemsChanged(args), PriorityEnum.Low);
            }
        }

        /// <summary>
        /// The watch of one folder: what was created and deleted in it since it was last told.
        /// </summary>
        private sealed class FolderWatch : IDisposable
        {
            private readonly FileSystemManager _owner;
            private readonly FolderNodeModel _refFolder;
            private readonly FileSystemWatcher _watcher;
            private readonly Timer _timer;
            private readonly HashSet<string> _created = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            private readonly HashSet<string> _deleted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            public FolderWatch(FileSystemManager owner, FolderNodeModel refFolder)
            {
                _owner = owner;
                _refFolder = refFolder;
                // Created without a due time, so it fires only after OnChanged sets one. It is
                // made before the watcher, so even the first event can use it.
                _timer = new Timer(_ => Flush());
                _watcher = new FileSystemWatcher(refFolder.Path) { IncludeSubdirectories = true };
                _watcher.Created += (_, e) => OnChanged(e.FullPath, true);
                _watcher.Deleted += (_, e) => OnChanged(e.FullPath, false);
                _watcher.Renamed += (_, e) =>
                {
                    // A rename is reported as a delete of the old path and a create of the new
                    // one.
                    OnChanged(e.OldFullPath, false);
                    OnChanged(e.FullPath, true);
                };
                _watcher.EnableRaisingEvents = true;
            }

            public void Dispose()
            {
                _watcher.Dispose();
                _timer.Dispose();
            }

            private void OnChanged(string path, bool isCreated)
            {
                if (_owner._ignorePathsProvider?.IsIgnored(path) == true)
                {
                    return;
                }
                // This lock guards both sets. A path leaves the opposite set before joining its
                // own, so only its latest change counts: a file created and then deleted within
                // the quiet second is reported as deleted only.
                lock (_created)
                {
                    (isCreated ? _deleted : _created).Remove(path);
                    (isCreated ? _created : _deleted).Add(path);
                    // Each change pushes the single firing back to a full second after itself; for
                    // example, changes at 0, 0.5 and 0.9 s are flushed together at 1.9 s.
                    _timer.Change(QuietPeriod, Timeout.InfiniteTimeSpan);
                }
            }

            private void Flush()
            {
                ItemsChangedArgs args;
                lock (_created)
                {
                    // A timer firing with nothing collected raises no event.
                    if (_created.Count == 0 && _deleted.Count == 0)
                    {
                        return;
                    }
                    args = new ItemsChangedArgs(_refFolder, _created.ToList(), _deleted.ToList());
                    _created.Clear();
                    _deleted.Clear();
                }
                // Raised outside the lock, so new changes can be collected while the event is
                // scheduled.
                _owner.RaiseItemsChanged(args);
            }
        }
    }
}
