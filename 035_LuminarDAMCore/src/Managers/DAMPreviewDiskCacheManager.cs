using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Keeps the catalogue's previews as files in its previews folder. The previews' database
    /// beside the catalogue holds a record a preview, its id and when it was last used, one line
    /// each (a later line of an id replaces an earlier one); old previews are found by that date.
    /// </summary>
    public class DAMPreviewDiskCacheManager : IPreviewDiskCacheManager
    {
        /// <summary>
        /// A preview not used for this long is removed by CleanOldPreviews.
        /// </summary>
        private static readonly TimeSpan MaxPreviewAge = TimeSpan.FromDays(30);

        private readonly IDAMCatalogPathsProvider _catalogPathsProvider;
        private readonly object _lock = new object();
        private string _recordsPath;
        private Dictionary<string, DateTime> _records = new Dictionary<string, DateTime>();

        public DAMPreviewDiskCacheManager(IDAMCatalogPathsProvider catalogPathsProvider)
        {
            _catalogPathsProvider = catalogPathsProvider;
        }

        public void AddImage(Stream imageStream, string path, string previewId, string imageGuid, PreviewSizeEnum previewSize, PriorityEnum priority)
        {
            if (imageStream == null || string.IsNullOrEmpty(path) || string.IsNullOrEmpty(previewId))
                return;

            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var file = File.Create(path))
                {
                    imageStream.CopyTo(file);
                }
                WriteRecord(previewId, DateTime.UtcNow);
            }
        }

        public void AddImage(BitmapFrame bitmap, string path, string previewId, string imageGuid, PreviewSizeEnum previewSize, PriorityEnum priority)
        {
            if (bitmap == null)
                return;

            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(bitmap);
            using var stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            AddImage(stream, path, previewId, imageGuid, previewSize, priority);
        }

        public Task CleanAllPreviewsIfSecondaryDBIsEmpty()
        {
            return Task.Run(() =>
            {
                lock (_lock)
                {
                    if (GetRecords().Count == 0 && _catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var catalogFolder))
                    {
                        var folder = PreviewNameGenerator.GetPreviewsFolderPath(catalogFolder);
                        if (Directory.Exists(folder))
                        {
                            Directory.Delete(folder, true);
                        }
                    }
                }
            });
        }

        public void CleanOldPreviews()
        {
            var oldestKept = DateTime.UtcNow - MaxPreviewAge;
            RemovePreviews(x => x.Value < oldestKept);
        }

        /// <summary>
        /// Removes the previews of every image but those given.
        /// </summary>
        public void CleanPreviewsOfRemovedImages(ICollection<string> imageGuids)
        {
            RemovePreviews(x => !imageGuids.Contains(PreviewNameGenerator.GetImageGuid(x.Key)));
        }

        public Stream GetPreviewFromDiskCache(string path, string previewId)
        {
            var bytes = GetPreviewBytes(path);
            return bytes != null ? new MemoryStream(bytes, false) : null;
        }

        /// <summary>
        /// The preview file's bytes; null when there is none.
        /// </summary>
        public Task<byte[]> GetPreviewFromDiskCacheAsync(string path, string previewId)
        {
            return Task.Run(() => GetPreviewBytes(path));
        }

        public void UpdateDatePreviewInDB(string previewId)
        {
            lock (_lock)
            {
                if (previewId != null && GetRecords().ContainsKey(previewId))
                {
                    WriteRecord(previewId, DateTime.UtcNow);
                }
            }
        }

        private byte[] GetPreviewBytes(string path)
        {
            lock (_lock)
            {
                return !string.IsNullOrEmpty(path) && File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
        }

        private void RemovePreviews(Func<KeyValuePair<string, DateTime>, bool> isRemoved)
        {
            lock (_lock)
            {
                var removed = GetRecords().Where(isRemoved).Select(x => x.Key).ToList();
                if (removed.Count == 0 || !_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var catalogFolder))
                    return;

                foreach (var previewId in removed)
                {
                    File.Delete(PreviewNameGenerator.GetPreviewFilePathById(catalogFolder, previewId));
                    _records.Remove(previewId);
                }
                File.WriteAllLines(_recordsPath, _records.Select(x => FormatRecord(x.Key, x.Value)));
            }
        }

        /// <summary>
        /// The current catalogue's records, read from its previews' database when the catalogue
        /// changed; none when no catalogue is open.
        /// </summary>
        private Dictionary<string, DateTime> GetRecords()
        {
            var catalogFilePath = _catalogPathsProvider.CurrentCatalogFilePath;
            var recordsPath = string.IsNullOrEmpty(catalogFilePath) ? null : PreviewNameGenerator.GetPreviewDbFilePath(catalogFilePath);
            if (recordsPath != _recordsPath)
            {
                _recordsPath = recordsPath;
                _records = new Dictionary<string, DateTime>();
                if (recordsPath != null && File.Exists(recordsPath))
                {
                    foreach (var fields in File.ReadLines(recordsPath).Select(x => x.Split('\t')).Where(x => x.Length == 2))
                    {
                        if (long.TryParse(fields[1], NumberStyles.None, CultureInfo.InvariantCulture, out var ticks))
                        {
                            _records[fields[0]] = new DateTime(ticks, DateTimeKind.Utc);
                        }
                    }
                }
            }
            return _records;
        }

        private void WriteRecord(string previewId, DateTime date)
        {
            GetRecords()[previewId] = date;
            if (_recordsPath != null)
            {
                File.AppendAllLines(_recordsPath, new[] { FormatRecord(previewId, date) });
            }
        }

        private static string FormatRecord(string previewId, DateTime date)
        {
            return previewId + "\t" + date.Ticks.ToString(CultureInfo.InvariantCulture);
        }
    }
}
