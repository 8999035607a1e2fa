using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.Enums;
using Common.Files.Helpers;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// The black list of files the catalogue could not take, kept in the black list file: a file
    /// is known by its path, size and time of change, so a file that changed is tried again.
    /// </summary>
    public class FilePathsModel : IFilePathsModel
    {
        /// <summary>
        /// The two ways of reading an image's metadata: the short form and the full one.
        /// </summary>
        public const int ShortExivExpand = 0;
        public const int FullExivExpand = 1;

        private readonly string _blackListFilePath;
        private readonly HashSet<string> _hashes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public FilePathsModel(IDAMPathsProvider pathsProvider)
        {
            _blackListFilePath = pathsProvider?.GetBlackListFilePath();
            if (File.Exists(_blackListFilePath))
            {
                _hashes.UnionWith(File.ReadAllLines(_blackListFilePath));
            }
        }

        public void AddFileToHash(string path)
        {
            string hash = GetHash(path);
            lock (_hashes)
            {
                if (hash == null || !_hashes.Add(hash) || string.IsNullOrEmpty(_blackListFilePath))
                {
                    return;
                }
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_blackListFilePath));
                    File.AppendAllLines(_blackListFilePath, new[] { hash });
                }
                catch (IOException e)
                {
                    Log.Error(e);
                }
            }
        }

        public bool IsInBlackList(string path)
        {
            string hash = GetHash(path);
            lock (_hashes)
            {
                return hash != null && _hashes.Contains(hash);
            }
        }

        /// <summary>
        /// The program's documents directly in the folder, without those on the black list.
        /// </summary>
        public List<FileInfo> GetFilteredDocumentPaths(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                return new List<FileInfo>();
            }
            return new DirectoryInfo(folderPath).EnumerateFiles("*" + Luminar.Core.Containers.LuminarContainer.DocumentExtension)
                .Where(x => !IsInBlackList(x.FullName))
                .ToList();
        }

        public (List<FileInfo>, ImportErrorType) GetFilteredImagePaths(IEnumerable<string> paths)
        {
            List<FileInfo> files = paths.OrEmptyIfNull().Where(File.Exists).Select(x => new FileInfo(x)).ToList();
            List<FileInfo> images = files.Where(x => (ImageFileTypes.CheckFileName(x.Name) || VideoFileTypes.CheckFileName(x.Name)) && !IsInBlackList(x.FullName)).ToList();
            return (images, images.Count == files.Count ? ImportErrorType.NoError : ImportErrorType.NotSupported);
        }

        public List<string> GetFilteredImagePathsForPlugin(IEnumerable<string> paths)
        {
            return paths.OrEmptyIfNull().Where(x => File.Exists(x) && !IsInBlackList(x)).ToList();
        }

        public void Dispose()
        {
        }

        private static string GetHash(string path)
        {
            FileInfo file = new FileInfo(path);
            return file.Exists ? $"{file.FullName}|{file.Length}|{file.LastWriteTimeUtc.Ticks}" : null;
        }
    }
}
