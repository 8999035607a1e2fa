using System;
using System.Collections.Generic;
using System.IO;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The volumes that hold the catalogue's folders, one model for each, checked for access each
    /// time one is asked for.
    /// </summary>
    public class PathManager : IPathManager
    {
        private readonly Dictionary<string, VolumeModel> _volumes = new Dictionary<string, VolumeModel>(StringComparer.OrdinalIgnoreCase);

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
    }
}
