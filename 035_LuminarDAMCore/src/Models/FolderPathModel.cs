/*
 * Represents one catalogue folder as a database path record plus the volume it lives on, and
 * tracks whether the folder can be reached on disk right now. Accessibility is the volume's own
 * accessibility combined with Directory.Exists on the full path. PathAccessibleChanged fires only
 * when that value flips. The model listens to its volume's VolumeAccessibleChanged so volume
 * changes propagate to the folder. UpdatePath moves the record to a new path and rewires the
 * subscription when the volume changes. Save writes the record back to the database.
 */
using System;
using System.IO;
using Common.Infrastructure.Common.Collections.Interfaces;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Models
{
    public class FolderPathModel : IDoubleKey<long, string>
    {
        private readonly IDBManager _dbManager;
        private readonly IPathManager _pathManager;

        public DBPathWrapper DBPath { get; private set; }

        public VolumeModel Volume { get; private set; }

        /// <summary>
        /// Joins the volume root name with the volume-relative path stored in the record.
        /// </summary>
        public string FullPath => Path.Combine(Volume.RootName, DBPath.Path.WinPath);

        public bool IsAccessible { get; private set; }

        public long Id
        {
            get { return DBPath?.Id ?? -1; }
        }

        public event Action<bool> PathAccessibleChanged;

        #region IDoubleKey

        /// <summary>
        /// Lets collections look the folder up either by database id or by full path.
        /// </summary>
        public (long, string) Key => (Id, FullPath);

        #endregion //IDoubleKey

        internal FolderPathModel(IDBManager dbManager, IPathManager pathManager,
            DBPathWrapper path, VolumeModel volume)
        {
            _pathManager = pathManager.OrThrowIfNull(nameof(pathManager));
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            DBPath = path.OrThrowIfNull(nameof(path));
            // Also runs the first accessibility check. Because IsAccessible starts false, a
            // reachable folder raises PathAccessibleChanged here, before anyone can have
            // subscribed.
            InitVolume(volume);
        }

        private void InitVolume(VolumeModel volume)
        {
            // Detaching from the old volume first keeps the handler from being attached twice or
            // staying attached to a stale volume. Volume is null on the first call.
            UnsubscribeVolumeEvents(Volume);
            Volume = volume.OrThrowIfNull(nameof(volume));
            SubscribeVolumeEvents(Volume);
            RefreshDirectoryAccessibility();
        }

        private void OnVolumeAccessibleChanged(bool value)
        {
            RefreshDirectoryAccessibility();
        }

        public void RefreshDirectoryAccessibility()
        {
            var newIsAccessible = Volume.IsAccessible && Directory.Exists(FullPath);

            // For example, a folder on an accessible volume that has been deleted moves from true
            // to false, and the event fires once.
            if (IsAccessible != newIsAccessible)
            {
                IsAccessible = newIsAccessible;
                InvokePathAccessibleChanged(IsAccessible);
            }
        }

        public void UpdatePath(string newPath)
        {
            VolumeModel newVolume = _pathManager.GetVolumeModelForPath(newPath);
            OSPath path = newVolume?.GetPathWithoutVolume(newPath);
            DBPath.Path = path;
            // Only a different volume triggers InitVolume and its accessibility check. A move
            // within the same volume is re-checked when Save runs.
            if (newVolume != null && newVolume != Volume)
            {
                this.InitVolume(newVolume);
            }
        }

        /// <summary>
        /// Writes the path to the catalogue.
        /// </summary>
        public void Save()
        {
            // The record takes the current volume's root before the update, so the database stores
            // the root that matches the path.
            DBPath.VolumeRoot = Volume.RootName;
            _dbManager.UpdatePath(DBPath);
            RefreshDirectoryAccessibility();
        }

        private void InvokePathAccessibleChanged(bool isAccessible) => PathAccessibleChanged?.Invoke(isAccessible);

        private void SubscribeVolumeEvents(VolumeModel volume)
        {
            Volume.VolumeAccessibleChanged += OnVolumeAccessibleChanged;
        }

        private void UnsubscribeVolumeEvents(VolumeModel volume)
        {
            if (volume != null)
            {
                volume.VolumeAccessibleChanged -= OnVolumeAccessibleChanged;
            }
        }
    }
}
