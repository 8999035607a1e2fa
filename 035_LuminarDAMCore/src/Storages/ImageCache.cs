using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Storages
{
    /// <summary>
    /// The catalogue's image models that are loaded, found by guid or by their file's path; a lost
    /// image (its file gone from its folder) is found again by a file of the same name and size.
    /// </summary>
    public class ImageCache
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, IDAMImageModel> _byGuid = new Dictionary<string, IDAMImageModel>();
        private readonly Dictionary<string, IDAMImageModel> _byPath = new Dictionary<string, IDAMImageModel>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// False when an image of that guid is cached already.
        /// </summary>
        public bool TryAdd(IDAMImageModel image)
        {
            lock (_lock)
            {
                if (image == null || _byGuid.ContainsKey(image.Guid))
                {
                    return false;
                }
                _byGuid[image.Guid] = image;
                _byPath[image.GetImagePath()] = image;
                return true;
            }
        }

        public bool TryGetImageModelByGuid(string guid, out IDAMImageModel image)
        {
            lock (_lock)
            {
                image = null;
                return guid != null && _byGuid.TryGetValue(guid, out image);
            }
        }

        public bool TryGetImageByFileInfo(FileInfo fileInfo, out IDAMImageModel image)
        {
            lock (_lock)
            {
                return _byPath.TryGetValue(fileInfo.FullName, out image);
            }
        }

        /// <summary>
        /// A lost image whose file had this file's name and size: the file it lost, moved here.
        /// </summary>
        public bool TryGetLostImageByFileInfo(FileInfo fileInfo, out IDAMImageModel image)
        {
            lock (_lock)
            {
                image = _byGuid.Values.FirstOrDefault(x => x.IsLost
                    && string.Equals(x.DBImage.FileName, fileInfo.Name, StringComparison.OrdinalIgnoreCase)
                    && x.DBImage.FileSize == fileInfo.Length);
                return image != null;
            }
        }

        /// <summary>
        /// Drops the images' entries by their path, as before they move to another folder.
        /// </summary>
        public void RemoveImagesByPathLink(IEnumerable<IDAMImageModel> images)
        {
            lock (_lock)
            {
                foreach (IDAMImageModel image in images)
                {
                    _byGuid.Remove(image.Guid);
                    _byPath.Remove(image.GetImagePath());
                }
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _byGuid.Clear();
                _byPath.Clear();
            }
        }
    }
}
