using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Models;
using Common.Infrastructure.Utilities;
using Common.Localizer.Helpers;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Actions;
using Luminar.DAM.Core.Interfaces.Dialogs;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Import.Dialogs;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Navigation;
using Luminar.DAM.Core.Storages;

namespace Luminar.DAM.Core.Models.Import.ImportActions
{
    /// <summary>
    /// Обеспечивает импорт из устройства 
    /// </summary>
    public class ImporterFromDevice
    {
        #region Приватные поля

        /// <summary>
        /// Менеджер файловой системы
        /// </summary>
        private readonly IIgnorePathsProvider _fileSystemManager;

        /// <summary>
        /// Инструмент импорта фотографий
        /// </summary>
        private readonly IFolderImporter _folderImporter;

        /// <summary>
        /// Хранилище DAM
        /// </summary>
        private readonly DAMStorage _storage;

        /// <summary>
        /// зарегистрированные пути у FileWatcher
        /// </summary>
        private List<string> _lockedPaths;

        /// <summary>
        /// Менеджер импорта
        /// </summary>
        private readonly ImportManager _importManager;

        /// <summary>
        /// Триггер наличия директории импорта
        /// </summary>
        private bool _isImportDirectoryAdded;

        /// <summary>
        /// Задача добавления папок импорта
        /// </summary>
        private Task _importFoldersTask = Task.CompletedTask;
        private readonly IDeviceModel _deviceModel;

        #endregion

        #region Конструкторы

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="storage">Хранилище DAM</param>
        /// <param name="ignorePathsProvider">Менеджер файловой системы</param>
        /// <param name="folderImporter">Инструмент импорта фотографий</param>
        /// <param name="importManager"></param>
        internal ImporterFromDevice(
            DAMStorage storage,
            IIgnorePathsProvider ignorePathsProvider,
            ImportManager importManager,
            IFolderImporter folderImporter,
            IDeviceModel deviceModel)
        {
            // Only these three are null-checked; the folder importer and device model are used
            // without a check, and Init dereferences the device model.
            _fileSystemManager = ignorePathsProvider.OrThrowIfNull(nameof(ignorePathsProvider));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _importManager = importManager.OrThrowIfNull(nameof(importManager));
            _lockedPaths = new List<string>();
            _folderImporter = folderImporter;
            _deviceModel = deviceModel;
        }

        #endregion

        #region Обработчики событий

        /// <summary>
        /// Обработчик события получения файла 
        /// </summary>
        /// <param name="fileName"></param>
        private void OnFileReceived(string fileName)
        {
            // Not awaited, so several received files can be filed concurrently and may finish in
            // any order.
            AddImportImagesToFolderAsync(fileName).DontAwait();
        }

        /// <summary>
        /// Обработчик события завершения получения всех файлов
        /// </summary>
        private void OnAllFilesReceived()
        {
            // The same unlock runs on completion, on abort and on disconnect, so locked paths are
            // released however the session ends.
            UnlockPathsForFolderWatcher();
        }

        /// <summary>
        /// Обработчик события прерывания получения файлов
        /// </summary>
        private void OnFilesReceiveAborted()
        {
            UnlockPathsForFolderWatcher();
        }

        /// <summary>
        /// Обработчик события отключения подключенного устройства
        /// </summary>
        private void OnDisconnected()
        {
            UnlockPathsForFolderWatcher();
        }

        /// <summary>
        /// Обработчик события начала получения файлов
        /// </summary>
        /// <param name="path"></param>
        private void OnFilesReceiveStart(string path)
        {
            // Each session starts with a new list, so unlock calls only cover paths locked after
            // this start.
            _lockedPaths = new List<string>();
            _isImportDirectoryAdded = false;

            _importFoldersTask = AddImportFolders(path);
            _importFoldersTask.DontAwait();
        }

        /// <summary>
        /// Добавление папок импорта в структуру дерева папок
        /// </summary>
        /// <returns>выполняемая задача</returns>
        private Task AddImportFolders(string path)
        {
            return Task.Run(async () =>
            {
                // Takes the grandparent of the path. For C:\A\B\C this gives C:\A. The path needs
                // at least two ancestors; otherwise GetParent returns null and FullName throws.
                string parentName = Directory.GetParent(
                    Directory.GetParent(path).FullName).FullName;

                // Path.Combine with one argument returns it unchanged. Trailing separators are
                // removed so the path compares equal to stored folder paths.
                string newDir = Path.Combine(path).TrimEnd('\\', '/');
                
                // The grandparent is added first so that the lookup below can find it.
                await _folderImporter.AddSilentNewFolderAsync(parentName, _storage.RootFolder).FreeContext();

                // Only direct children of the root are searched. If no child matches, the new
                // folder is added under the root.
                var parentFolder = _storage.RootFolder.Children.OfType<FolderNodeModel>()
                    .FirstOrDefault(c => c.Path == parentName);
                
                await _folderImporter.AddSilentNewFolderAsync(newDir, parentFolder ?? _storage.RootFolder).FreeContext();
                
                // Set only after both folders have been added.
                _isImportDirectoryAdded = true;
            });
        }
        #endregion

        #region Публичные методы

        /// <summary>
        /// инициализация 
        /// </summary>
        public void Init()
        {
            // Subscribes without unsubscribing, so Init must run only once. A second call would
            // handle every event twice.
            _deviceModel.DeviceDisconnected += OnDisconnected;
            _deviceModel.FilesReceiveStart += OnFilesReceiveStart;
            _deviceModel.FileReceiveStart += OnFileReceiveStart;
            _deviceModel.FileReceived += OnFileReceived;
            _deviceModel.AllFilesReceived += OnAllFilesReceived;
            _deviceModel.FilesReceiveAborted += OnFilesReceiveAborted;
        }

        #endregion

        #region Приватные методы

        /// <summary>
        /// Добавляет в хранилище фотографию, полученную с устройства
        /// </summary>
        private async Task AddImportImagesToFolderAsync(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                if (!_isImportDirectoryAdded)
                {
                    await _importFoldersTask.FreeContext();
                }

                string imagesFolderName = Path.GetDirectoryName(filePath);

                // Files whose directory has no folder node in the tree are skipped without any
                // message.
                FolderNodeModel folderNode = SearchModelHelper.GetExistingRefFolder(_storage.RootFolder, imagesFolderName);

                if (folderNode != null)
                {
                    await _importManager.AddImagesToFolderAsync(folderNode, new FileInfo(filePath)).FreeContext();
                }
            }
        }

        /// <summary>
        /// Обработчик события при начале получения файла
        /// </summary>
        private void OnFileReceiveStart(string filePath)
        {
            // Each incoming file path is locked and recorded, so the whole set can be unlocked
            // when the session ends.
            LockPathsForFolderWatcher(filePath);
        }

        /// <summary>
        /// Снятие блокировок с путей перед WatcherFolder
        /// </summary>
        private void UnlockPathsForFolderWatcher()
        {
            _fileSystemManager.UnlockPaths(_lockedPaths);
        }

        /// <summary>
        /// Регистрация пути перед WatcherFolder
        /// </summary>
        /// <param name="exportFolderPath">Путь папки назначения для файлов</param>
        private void LockPathsForFolderWatcher(string exportFolderPath)
        {
            // One path is locked per call; the list exists because LockPaths takes a collection.
            var locked = new List<string>()
            {
                exportFolderPath
            };

            _lockedPaths.AddRange(locked);
            _fileSystemManager.LockPaths(locked);
        }
        #endregion
    }
}
