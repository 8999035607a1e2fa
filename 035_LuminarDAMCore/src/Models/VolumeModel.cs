using System;
using System.IO;
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// A volume (drive or share) that holds catalogue folders, and whether it can be reached now.
    /// </summary>
    public class VolumeModel
    {
        private bool _isAccessible;

        public VolumeModel(string rootName)
        {
            RootName = rootName;
            _isAccessible = Directory.Exists(rootName);
        }

        public string RootName { get; }

        public bool IsAccessible
        {
            get => _isAccessible;
            set
            {
                if (_isAccessible == value)
                    return;
                _isAccessible = value;
                VolumeAccessibleChanged?.Invoke(value);
            }
        }

        public event Action<bool> VolumeAccessibleChanged;

        /// <summary>
        /// The path within this volume, as the catalogue keeps it.
        /// </summary>
        public OSPath GetPathWithoutVolume(string path)
        {
            return new OSPath(Path.GetRelativePath(RootName, path));
        }
    }
}
