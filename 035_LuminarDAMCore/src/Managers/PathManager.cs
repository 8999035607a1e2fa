using System;
using System.Collections.Generic;
using System.IO;
using Common.Native.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Storages;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The volumes that hold the catalogue's folders, one model for each, checked for access each
    /// time one is asked for and each time a drive or share comes or goes.
    /// </summary>
    public class PathManager : IPathManager
    {
        private readonly Dictionary<string, VolumeModel> _volumes = new Dictionary<string, VolumeModel>(StringComparer.OrdinalIgnoreCase);
        private readonly DeviceNotificationListener _deviceNotificationListener;

        public PathManager(DAMStorage storage, IDBManager dbManager, DeviceNotificationListener deviceNotificationListener)
        {
            _deviceNotificationListener = deviceNotificationListener;
        }

        public void Init()
        {
            if (_deviceNotificationListener != null)
            {
                _deviceNotificationListener.DevicesChanged += RefreshVolumes;
            }
        }

        public VolumeModel GetVolumeModelForPath(string path)
        {
            var root = string.IsNullOrEmpty(path) ? null : Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(root))
                return null;

            lock (_volumes)
            {
                if (!_volumes.TryGetValue(root, out var volume))
                {
                    volume = new VolumeModel(root);
                    _volumes[root] = volume;
                }

                volume.IsAccessible = Directory.Exists(root);
                return volume;
            }
        }

        /// <summary>
        /// Each volume's access is checked again; its folders hear of a change.
        /// </summary>
        private void RefreshVolumes()
        {
            lock (_volumes)
            {
                foreach (VolumeModel volume in _volumes.Values)
                {
                    volume.IsAccessible = Directory.Exists(volume.RootName);
                }
            }
        }
    }
}
