/*
 * Keeps one catalogue and its previews' database open through two store handles, and answers every
 * image, folder, album, history state, resource and sync query against the catalogue's tables.
 * Reads go through Read and changes through Write; both hold the catalogue store's lock, and Write
 * saves the store before releasing it. Images point to their folder path by id, albums hold image
 * ids, images hold state ids and states hold resource ids. Removing images or replacing their
 * states leaves states, and then resources, that nothing holds; the dangling queries find these
 * and the clear calls delete them. Open must succeed before any other instance call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using DBCoreWinWrapper.Catalog;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core
{
    /// <summary>
    /// The open catalogue: the images, their folders, albums, history states and resources, the
    /// previews' quality and the cloud sync marks, read and written through the catalogue store.
    /// The DB operations run on it; each change is written to the catalogue file at once.
    /// </summary>
    public class DBContext : IDisposable
    {
        /// <summary>
        /// Set once by the constructor and read nowhere in this class.
        /// </summary>
        private readonly bool _isCloud;
        private readonly IDAMCatalogPathsProvider _catalogPathsProvider;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IDBUpdateTracker _dbUpdateTracker;
        private readonly Luminar.DAM.Core.Managers.CatalogsHistoryManager _catalogsHistoryManager;
        /// <summary>
        /// The open catalogue's store; null while no catalogue is open, and IsOpen and Tables
        /// depend on that.
        /// </summary>
        private DBCoreWrapper _store;
        /// <summary>
        /// Holds only the previews' quality marks. It has its own lock and is saved on its own,
        /// apart from the catalogue.
        /// </summary>
        private DBCoreWrapper _previewStore;

        /// <summary>
        /// A catalogue opened is recorded in the catalogues history given; a cloud catalogue has
        /// none.
        /// </summary>
        public DBContext(bool isCloud, IDAMCatalogPathsProvider catalogPathsProvider, IDAMPathsProvider pathsProvider,
            Luminar.DAM.Core.Managers.CatalogsHistoryManager catalogsHistoryManager, Common.Infrastructure.Interfaces.Dialogs.IDialogCreator dialogCreator,
            IApplicationInfo applicationInfo, Lazy<Luminar.DAM.Core.Managers.CatalogOperationsManager> catalogOperationsManager, IDBUpdateTracker dbUpdateTracker)
        {
            _catalogsHistoryManager = catalogsHistoryManager;
            _isCloud = isCloud;
            _catalogPathsProvider = catalogPathsProvider;
            _applicationInfo = applicationInfo;
            _dbUpdateTracker = dbUpdateTracker;
        }

        public IDAMCatalogPathsProvider CatalogPathsProvider => _catalogPathsProvider;

        /// <summary>
        /// Whether opening the catalogue created it.
        /// </summary>
        public bool IsCatalogCreatedInCurrentSession { get; private set; }

        /// <summary>
        /// Whether a catalogue is open.
        /// </summary>
        public bool IsOpen => _store != null;

        /// <summary>
        /// Falls back to 0 when there is no application info or version. Open then refuses any
        /// catalogue whose recorded major is above 0 and rewrites a catalogue that records a
        /// negative major.
        /// </summary>
        private int AppMajorVersion => _applicationInfo?.AppVersion?.Major ?? 0;

        /// <summary>
        /// Throws InvalidOperationException, not a null dereference, when the tables are reached
        /// with no catalogue open.
        /// </summary>
        private CatalogTables Tables => (_store ?? throw new InvalidOperationException("No catalog is open.")).Tables;

        #region Catalog

        /// <summary>
        /// Opens the catalogue at catalogPath and its previews' database at previewDBPath, creating
        /// them when there are none. A catalogue written by a later major version is not opened; one
        /// from an earlier version is marked with this version.
        /// </summary>
        public OpenResultEnum Open(string catalogPath, string previewDBPath)
        {
            // Releases both stores of any catalogue already open, so a second Open never leaves
            // the earlier handles behind.
            Close();
            // The catalogue goes into a local and not into _store, so a refused catalogue never
            // becomes the open one and IsOpen stays false.
            OpenResultEnum result = DBCoreWrapper.Open(catalogPath, out DBCoreWrapper store);
            if (result == OpenResultEnum.OK)
            {
                // The previews' database opens only after the catalogue opened. Its result
                // replaces the catalogue's, so either failure is returned from here.
                result = DBCoreWrapper.Open(previewDBPath, out _previewStore);
            }
            if (result != OpenResultEnum.OK)
            {
                return result;
            }
            // Example: a catalogue recording major 5 while the app reports 4 is refused here,
            // before any tables are changed or saved.
            if (store.Tables.MajorVersion > AppMajorVersion)
            {
                return OpenResultEnum.NEED_HIGHER_APP_VER;
            }
            // Only a lower recorded major reaches here. A catalogue recording 3 under app major 4
            // is rewritten to 4 and saved at once, before it becomes the open catalogue.
            if (store.Tables.MajorVersion != AppMajorVersion)
            {
                store.Tables.MajorVersion = AppMajorVersion;
                store.Save();
                // A catalogue this Open just created is not reported as updated. Only an existing
                // file whose version changed sets the tracker's flag.
                if (!store.IsCreated && _dbUpdateTracker != null)
                {
                    _dbUpdateTracker.DBUpdatedInCurrentSession = true;
                }
            }
            // Set only after every check has passed, so the paths provider and the history below
            // see only catalogues that really opened.
            _store = store;
            IsCatalogCreatedInCurrentSession = store.IsCreated;
            _catalogPathsProvider?.SetCatalogFilePath(catalogPath);
            _catalogsHistoryManager?.AddCatalog(catalogPath);
            return result;
        }

        public void Close()
        {
            // Disposes before nulling, so a later Open or Dispose finds nothing left to release.
            _store?.Dispose();
            _previewStore?.Dispose();
            _store = null;
            _previewStore = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The major version that wrote the catalogue at path; -1 when it cannot be read.
        /// </summary>
        public static int GetDBMajorVersion(string path)
        {
            // A missing file is tested first, so no store is created at a path that does not
            // exist. Any open result other than OK also gives -1.
            if (!File.Exists(path) || DBCoreWrapper.Open(path, out DBCoreWrapper store) != OpenResultEnum.OK)
            {
                return -1;
            }
            return store.Tables.MajorVersion;
        }

        /// <summary>
        /// Stamps the catalogue at path with this app's major version and saves it. When the open
        /// does not give OK, the file is left as it is.
        /// </summary>
        public void SetDBMajorVersion(string path)
        {
            if (DBCoreWrapper.Open(path, out DBCoreWrapper store) == OpenResultEnum.OK)
            {
                store.Tables.MajorVersion = AppMajorVersion;
                store.Save();
            }
        }

        /// <summary>
        /// Holds the catalogue's lock while the delegate builds its result. Callers therefore end
        /// their queries in ToList inside the delegate, so nothing is enumerated after the lock is
        /// released.
        /// </summary>
        private T Read<T>(Func<CatalogTables, T> read)
        {
            lock (_store.SyncRoot)
            {
                return read(Tables);
            }
        }

        /// <summary>
        /// The change and the save run under one lock. No reader sees tables that differ from the
        /// file, and no other Write can slip between the change and its save.
        /// </summary>
        private T Write<T>(Func<CatalogTables, T> write)
        {
            lock (_store.SyncRoot)
            {
                T result = write(Tables);
                _store.Save();
                return result;
            }
        }

        /// <summary>
        /// Wraps an action as a function returning true, so every change takes the same
        /// lock-and-save path.
        /// </summary>
        private void Write(Action<CatalogTables> write)
        {
            Write(tables =>
            {
                write(tables);
                return true;
            });
        }

        #endregion

        #region Images

        public IDBImageWrapper AddImage(string guid, AddNewImageArgs args)
        {
            // Builds a one-pair list and returns its single wrapper. The image is written and
            // saved as part of that batch.
            return AddImagesWithGuids(new List<Tuple<string, AddNewImageArgs>> { Tuple.Create(guid, args) }).FirstOrDefault();
        }

        /// <summary>
        /// Adds an image a pair, under the pair's guid, in the order given.
        /// </summary>
        public List<IDBImageWrapper> AddImagesWithGuids(List<Tuple<string, AddNewImageArgs>> imagesWithGuids)
        {
            // ToList runs inside the Write delegate. Every row is therefore added before the
            // single save and under the lock; a lazy Select would add rows only after the save had
            // run.
            return Write(tables => imagesWithGuids.Select(pair =>
            {
                AddNewImageArgs args = pair.Item2;
                // ModificationDate starts equal to the import date. PathId is 0 when the args
                // carry no path model, so such an image matches no folder path.
                ImageRow row = new ImageRow
                {
                    Id = _store.NewId(),
                    Guid = pair.Item1,
                    FileName = args.FileName,
                    Width = args.Width,
                    Height = args.Height,
                    FileSize = args.FileSize,
                    ImportIndex = args.ImportIndex,
                    ImportDate = args.UnixImportDate,
                    ModificationDate = args.UnixImportDate,
                    CreationDate = args.CreationDate,
                    PathId = args.PathModel?.Id ?? 0,
                    DocumentImageFileName = args.DocumentImageFileName,
                    Exiv = DBCoreWrapper.Copy(args.ExivAttributes),
                    CloudId = args.CloudId,
                    UpdatedAt = args.UpdatedAt,
                    DeletedAt = args.DeletedAt,
                    SyncStatus = args.SyncStatus,
                };
                tables.Images.Add(row);
                // The caller gets a wrapper around DBCoreWrapper.Copy of the row rather than the
                // row kept in the tables.
                return (IDBImageWrapper)new DBImageWrapper(DBCoreWrapper.Copy(row));
            }).ToList());
        }

        /// <summary>
        /// Adds the images under fresh guids into the folder path given.
        /// </summary>
        public List<IDBImageWrapper> AddImagesToFolder(List<AddNewImageArgs> images, DBRefFolderWrapper refFolder, DBPathWrapper path)
        {
            // Sets ParentFolder and PathModel on the caller's own args objects. Of these two, only
            // the path's id reaches the stored row.
            return AddImagesWithGuids(images.Select(args =>
            {
                args.ParentFolder = refFolder;
                args.PathModel = path;
                return Tuple.Create(Guid.NewGuid().ToString(), args);
            }).ToList());
        }

        public List<IDBImageWrapper> GetImagesByPath(long pathId)
        {
            // Matches the path id exactly, so images in folders below that path are not included.
            return Read(tables => tables.Images.Where(x => x.PathId == pathId).Select(ToWrapper).ToList());
        }

        public void SetImageExivAttributes(IDBImageWrapper image, DBExivImgAttribWrapper exivAttributes)
        {
            // A null image writes nothing, and no save is made.
            if (image != null)
            {
                SetImageExivAttributes(new[] { new SetImageExivDTO(image, exivAttributes) });
            }
        }

        public void SetImageExivAttributes(IEnumerable<SetImageExivDTO> imageExifs)
        {
            Write(tables =>
            {
                foreach (SetImageExivDTO exif in imageExifs)
                {
                    // An image missing from the catalogue is skipped. Its wrapper then keeps its
                    // old attributes, so stored row and wrapper only ever change together.
                    ImageRow row = FindImage(tables, exif.Image.Id);
                    if (row != null)
                    {
                        row.Exiv = DBCoreWrapper.Copy(exif.ExivAttributes);
                        exif.Image.ExivAttributes = exif.ExivAttributes;
                    }
                }
            });
        }

        /// <summary>
        /// Keeps the user attributes given for their images.
        /// </summary>
        public void UpdateImagesAttributes(IEnumerable<IDBUserImgAttribWrapper> attributes)
        {
            Write(tables =>
            {
                // Only wrappers of the DBUserImgAttribWrapper type are kept; other implementations
                // are skipped without error.
                foreach (DBUserImgAttribWrapper attribute in attributes.OfType<DBUserImgAttribWrapper>())
                {
                    ImageRow row = FindImage(tables, attribute.ImageId);
                    if (row != null)
                    {
                        row.User = DBCoreWrapper.Copy(attribute.Row);
                    }
                }
            });
        }

        /// <summary>
        /// Sets one user attribute column of each image.
        /// </summary>
        public void SetImagesAttribute<T>(IEnumerable<IDBUserImgAttribWrapper> attributes, IAttributeValue<T> value)
        {
            // Converted once, before the lock, so a value that Convert.ToInt64 cannot take throws
            // before anything is written. Example: a bool true becomes 1.
            long number = Convert.ToInt64(value.Value);
            Write(tables =>
            {
                foreach (DBUserImgAttribWrapper attribute in attributes.OfType<DBUserImgAttribWrapper>())
                {
                    // The caller's wrapper is updated even when its image is not found below, so
                    // it may then hold a value the catalogue lacks.
                    attribute.SetValue(value.ColumnName, number);
                    ImageRow row = FindImage(tables, attribute.ImageId);
                    if (row != null)
                    {
                        // A new wrapper built over the stored row's user attributes carries the
                        // same column and value into the catalogue.
                        new DBUserImgAttribWrapper(row.User, row.Id).SetValue(value.ColumnName, number);
                    }
                }
            });
        }

        /// <summary>
        /// Moves the images into the folder path given.
        /// </summary>
        public void ChangeImagesFolder(IEnumerable<IDBImageWrapper> images, DBPathWrapper path)
        {
            Write(tables =>
            {
                foreach (IDBImageWrapper image in images)
                {
                    // The wrapper takes the new path id whether or not its row is found.
                    image.PathId = path.Id;
                    ImageRow row = FindImage(tables, image.Id);
                    if (row != null)
                    {
                        row.PathId = path.Id;
                        // The file name is taken from the wrapper too, so a name changed on the
                        // wrapper before the move is kept with it.
                        row.FileName = image.FileName;
                    }
                }
            });
        }

        public void SetImageSyncStatus(IDBImageWrapper image, int value)
        {
            // The wrapper is set before the write and is not rolled back if the image's row is
            // missing.
            image.SyncStatus = value;
            Write(tables =>
            {
                ImageRow row = FindImage(tables, image.Id);
                if (row != null)
                {
                    row.SyncStatus = value;
                }
            });
        }

        /// <summary>
        /// A virtual copy shares its original's file and history states; it is numbered after the
        /// copies the original already has.
        /// </summary>
        public List<IDBImageWrapper> CreateVirtualsCopies(List<IDBImageWrapper> images)
        {
            return Write(tables => images.Select(image =>
            {
                ImageRow source = FindImage(tables, image.Id);
                // A copy made from a virtual copy points to the first original, not to the copy it
                // came from, so all copies of an image form one flat group.
                long originalId = source.SourceImageId != 0 ? source.SourceImageId : source.Id;
                ImageRow copy = DBCoreWrapper.Copy(source);
                copy.Id = _store.NewId();
                copy.Guid = Guid.NewGuid().ToString();
                copy.SourceImageId = originalId;
                copy.User.IsVirtualCopy = true;
                // Numbers follow the highest index among the original's copies, not their count.
                // Copies indexed 1 and 3 give 4, and none gives 1. Each copy is added before the
                // next is numbered, so two copies in one call get 4 and 5.
                copy.User.VirtualCopyIndex = tables.Images.Where(x => x.SourceImageId == originalId).Select(x => x.User.VirtualCopyIndex).DefaultIfEmpty(0).Max() + 1;
                // Unix seconds in UTC.
                copy.User.VirtualCopyDate = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                tables.Images.Add(copy);
                return (IDBImageWrapper)ToWrapper(copy);
            }).ToList());
        }

        /// <summary>
        /// The virtual copies made from the image, or from the image's own original.
        /// </summary>
        public List<IDBImageWrapper> GetVirtualCopiesForImage(IDBImageWrapper image)
        {
            return Read(tables =>
            {
                ImageRow row = FindImage(tables, image.Id);
                // An image missing from the catalogue is treated as an original under its own id.
                long originalId = row == null ? image.Id : row.SourceImageId != 0 ? row.SourceImageId : row.Id;
                // Asked for an original, this gives its copies. Asked for a copy, it gives the
                // original's other copies; the original itself is not included, since its
                // SourceImageId does not point to itself.
                return tables.Images.Where(x => x.SourceImageId == originalId && x.Id != image.Id).Select(ToWrapper).ToList();
            });
        }

        /// <summary>
        /// Whether the image is a virtual copy whose original and other copies are all gone from the
        /// catalogue.
        /// </summary>
        public bool IsLastVirtualCopy(IDBImageWrapper image)
        {
            return Read(tables =>
            {
                ImageRow row = FindImage(tables, image.Id);
                // An image missing from the catalogue, or one that is not a copy, gives false.
                return row != null && row.SourceImageId != 0 &&
                       !tables.Images.Any(x => x.Id != row.Id && (x.Id == row.SourceImageId || x.SourceImageId == row.SourceImageId));
            });
        }

        public int GetVirtualCopyCount(IDBImageWrapper image)
        {
            // For a copy, the count leaves out both the copy itself and its original.
            return GetVirtualCopiesForImage(image).Count;
        }

        private static ImageRow FindImage(CatalogTables tables, long id)
        {
            // A linear scan of the images table that takes the first row with the id.
            return tables.Images.FirstOrDefault(x => x.Id == id);
        }

        private static IDBImageWrapper ToWrapper(ImageRow row)
        {
            return new DBImageWrapper(DBCoreWrapper.Copy(row));
        }

        public List<IDBImageWrapper> GetAllImages()
        {
            return Read(tables => tables.Images.Select(ToWrapper).ToList());
        }

        /// <summary>
        /// Takes the images out of the catalogue, and out of the albums that hold them.
        /// </summary>
        public void RemoveImages(IEnumerable<long> imageIds)
        {
            HashSet<long> ids = imageIds.ToHashSet();
            Write(tables =>
            {
                // States and resources of the removed images stay in the catalogue; they are left
                // for the dangling queries. Virtual copies of a removed original also stay and
                // keep its id.
                tables.Images.RemoveAll(x => ids.Contains(x.Id));
                // Ids in the set that no image had are ignored. All albums are cleaned in the same
                // save.
                tables.Filters.ForEach(x => x.ImageIds.RemoveAll(ids.Contains));
            });
        }

        #endregion

        #region Folders

        /// <summary>
        /// Adds a folder to the catalogue: its path and the reference that lists it among the
        /// catalogue's folders, after those it has.
        /// </summary>
        public DBPathWrapper AddRefFolder(OSPath path, string volumeRoot)
        {
            return Write(tables =>
            {
                // Placed after the highest order present, not after the count. Orders 1 and 2 give
                // 3, and no folders give 1.
                RefFolderRow refFolder = new RefFolderRow { Id = _store.NewId(), Order = tables.RefFolders.Select(x => x.Order).DefaultIfEmpty(0).Max() + 1 };
                PathRow pathRow = new PathRow { Id = _store.NewId(), Path = path.WinPath, VolumeRoot = volumeRoot, RefFolderId = refFolder.Id };
                // The reference and its root path name each other. RemoveRefFolder later finds
                // that root path, and every path added under the folder, through RefFolderId.
                refFolder.PathId = pathRow.Id;
                tables.RefFolders.Add(refFolder);
                tables.Paths.Add(pathRow);
                return ToWrapper(pathRow);
            });
        }

        /// <summary>
        /// The path of a folder inside a folder of the catalogue, added when the catalogue has it
        /// not yet.
        /// </summary>
        public DBPathWrapper GetOrAddPath(OSPath path, string volumeRoot, long refFolderId)
        {
            return Write(tables =>
            {
                // Paths are matched on path and volume root, ignoring case, but not on
                // refFolderId. An existing path is returned with the folder it already belongs to.
                PathRow row = tables.Paths.FirstOrDefault(x => string.Equals(x.Path, path.WinPath, StringComparison.OrdinalIgnoreCase)
                                                               && string.Equals(x.VolumeRoot, volumeRoot, StringComparison.OrdinalIgnoreCase));
                if (row == null)
                {
                    row = new PathRow { Id = _store.NewId(), Path = path.WinPath, VolumeRoot = volumeRoot, RefFolderId = refFolderId };
                    tables.Paths.Add(row);
                }
                // The store is saved even when the path already existed and nothing changed.
                return ToWrapper(row);
            });
        }

        public List<DBRefFolderWrapper> GetRefFolders()
        {
            // Sorted by Order, so a fractional order set by UpdateRefFolderOrder, such as 2.5,
            // falls between folders 2 and 3.
            return Read(tables => tables.RefFolders.OrderBy(x => x.Order).Select(x => new DBRefFolderWrapper { Id = x.Id, PathId = x.PathId, Order = x.Order }).ToList());
        }

        public List<DBPathWrapper> GetPaths()
        {
            return Read(tables => tables.Paths.Select(ToWrapper).ToList());
        }

        /// <summary>
        /// Keeps the path's new place, as after its folder moved.
        /// </summary>
        public void UpdatePath(DBPathWrapper path)
        {
            Write(tables =>
            {
                PathRow row = tables.Paths.FirstOrDefault(x => x.Id == path.Id);
                if (row != null)
                {
                    // A wrapper without a path stores null. RefFolderId is not touched, so the
                    // path stays under its folder.
                    row.Path = path.Path?.WinPath;
                    row.VolumeRoot = path.VolumeRoot;
                }
            });
        }

        /// <summary>
        /// Takes the folder out of the catalogue, with the folders in it and their images.
        /// </summary>
        public void RemoveRefFolder(long refFolderId)
        {
            Write(tables =>
            {
                // The ids are gathered before any removal. Images are found through the paths, and
                // the paths through the folder, so the paths must still be in place while images
                // are looked up.
                HashSet<long> pathIds = tables.Paths.Where(x => x.RefFolderId == refFolderId).Select(x => x.Id).ToHashSet();
                HashSet<long> imageIds = tables.Images.Where(x => pathIds.Contains(x.PathId)).Select(x => x.Id).ToHashSet();
                tables.Images.RemoveAll(x => imageIds.Contains(x.Id));
                // Albums lose the removed images, but the images' states stay behind as dangling.
                tables.Filters.ForEach(x => x.ImageIds.RemoveAll(imageIds.Contains));
                tables.Paths.RemoveAll(x => pathIds.Contains(x.Id));
                tables.RefFolders.RemoveAll(x => x.Id == refFolderId);
            });
        }

        private static DBPathWrapper ToWrapper(PathRow row)
        {
            // The stored Windows path string is wrapped in a new OSPath for the caller.
            return new DBPathWrapper { Id = row.Id, Path = new OSPath(row.Path), VolumeRoot = row.VolumeRoot, RefFolderId = row.RefFolderId };
        }

        #endregion

        #region Albums and smart filters

        /// <summary>
        /// A new album under the album parentId (0 for the albums' root), after its siblings.
        /// </summary>
        public DBFilterWrapper CreateFilter(string name, long parentId)
        {
            return Write(tables =>
            {
                FilterRow row = new FilterRow
                {
                    Id = _store.NewId(),
                    Name = name,
                    ParentId = parentId,
                    Order = tables.Filters.Where(x => !x.IsSmart && x.ParentId == parentId).Select(x => x.Order).DefaultIfEmpty(0).Max() + 1,
                };
                tables.Filters.Add(row);
                return new DBFilterWrapper(DBCoreWrapper.Copy(row));
            });
        }

        public List<DBFilterWrapper> GetFilters()
        {
            // Smart filters are left out; they are reached through GetOrCreateSmartFilter.
            return Read(tables => tables.Filters.Where(x => !x.IsSmart).Select(x => new DBFilterWrapper(DBCoreWrapper.Copy(x))).ToList());
        }

        public void RenameFilter(long id, string name)
        {
            // Any filter with the id is renamed, smart ones too. An unknown id changes nothing but
            // still saves.
            Write(tables => tables.Filters.Where(x => x.Id == id).ToList().ForEach(x => x.Name = name));
        }

        /// <summary>
        /// Takes the album out, with the albums in it; their images stay in the catalogue.
        /// </summary>
        public void RemoveFilter(long id)
        {
            Write(tables =>
            {
                HashSet<long> removed = new HashSet<long> { id };
                // Any stops at the first filter whose parent is in the set and that Add newly
                // inserts. The loop repeats until a pass adds none. Example: album 1 holding 2,
                // which holds 3, adds 2, then 3, then stops. This works whatever order the table
                // holds the filters in.
                while (tables.Filters.Any(x => removed.Contains(x.ParentId) && removed.Add(x.Id)))
                {
                }
                tables.Filters.RemoveAll(x => removed.Contains(x.Id));
            });
        }

        public void AddImagesToFilter(long id, IEnumerable<long> imageIds)
        {
            Write(tables =>
            {
                FilterRow row = tables.Filters.FirstOrDefault(x => x.Id == id);
                // Ids the album already holds, and repeats in the input, are not added. An unknown
                // album id changes nothing.
                row?.ImageIds.AddRange(imageIds.Where(x => !row.ImageIds.Contains(x)).Distinct());
            });
        }

        public void RemoveImagesFromFilter(long id, IEnumerable<long> imageIds)
        {
            HashSet<long> ids = imageIds.ToHashSet();
            Write(tables => tables.Filters.FirstOrDefault(x => x.Id == id)?.ImageIds.RemoveAll(ids.Contains));
        }

        /// <summary>
        /// The smart filter kept for the identifier, made with the name given when the catalogue
        /// has none yet; a new one is shown among the shortcuts.
        /// </summary>
        public DBSmartFilterWrapper GetOrCreateSmartFilter(string identifier, string name)
        {
            return Write(tables =>
            {
                // Found by identifier alone. An existing filter keeps its stored name, and the
                // name given is then unused.
                FilterRow row = tables.Filters.FirstOrDefault(x => x.IsSmart && x.Identifier == identifier);
                if (row == null)
                {
                    // Ordered after the smart filters already present, by count: two give 3.
                    row = new FilterRow { Id = _store.NewId(), Name = name, IsSmart = true, Identifier = identifier, IsFavorite = true, Order = tables.Filters.Count(x => x.IsSmart) + 1 };
                    tables.Filters.Add(row);
                }
                return new DBSmartFilterWrapper
                {
                    Id = row.Id,
                    Name = row.Name,
                    Identifier = row.Identifier,
                    FavoriteAlias = new DBFavoriteAliasWrapper { Id = row.Id, Order = row.Order, IsFavorite = row.IsFavorite },
                };
            });
        }

        public void SetFavorite(DBFavoriteAliasWrapper alias)
        {
            // Any filter row with the alias id takes the flag; an unknown id changes nothing.
            Write(tables => tables.Filters.Where(x => x.Id == alias.Id).ToList().ForEach(x => x.IsFavorite = alias.IsFavorite));
        }

        #endregion

        #region History states

        public IDBImageStateWrapper CreateImageState(string guid, string name, string data, string hash, bool isOriginal, string stateVersion, string cropInfo, long imageOrientation, string cloudId, long updatedAt, long deletedAt, int syncStatus)
        {
            // The new state belongs to no image. Until SetImagesStates or
            // SetImagesStatesWithCurrent lists it, it counts as dangling and
            // ClearCloudSyncDanglingHistoryStates would delete it.
            return Write(tables =>
            {
                StateRow row = new StateRow
                {
                    Id = _store.NewId(),
                    Guid = guid,
                    Name = name,
                    Data = data,
                    Hash = hash,
                    IsOriginal = isOriginal,
                    StateVersion = stateVersion,
                    CropInfo = cropInfo,
                    ImageOrientation = imageOrientation,
                    CloudId = cloudId,
                    UpdatedAt = updatedAt,
                    DeletedAt = deletedAt,
                    SyncStatus = syncStatus,
                };
                tables.States.Add(row);
                return (IDBImageStateWrapper)new DBImageStateWrapper(DBCoreWrapper.Copy(row));
            });
        }

        /// <summary>
        /// Links the state to the resources that carry the cloud ids given.
        /// </summary>
        public void BindStateWithResources(IDBImageStateWrapper state, IEnumerable<string> resourcesCloudIds)
        {
            Write(tables =>
            {
                StateRow row = tables.States.FirstOrDefault(x => x.Id == state.Id);
                // Resources without a cloud id never match. Cloud ids with no resource are
                // ignored; an unknown state id links nothing.
                row?.ResourceIds.AddRange(tables.Resources.Where(x => x.CloudId != null && resourcesCloudIds.Contains(x.CloudId)).Select(x => x.Id));
            });
        }

        /// <summary>
        /// Links the state to the resources given.
        /// </summary>
        public void BindStateWithResources(IDBImageStateWrapper state, IEnumerable<DBResourceWrapper> resources)
        {
            // The wrappers' ids are added as given, without checking that such resources exist.
            Write(tables => tables.States.FirstOrDefault(x => x.Id == state.Id)?.ResourceIds.AddRange(resources.Select(x => x.Id)));
        }

        /// <summary>
        /// The image's states become those given, each with its current state, in the order given.
        /// </summary>
        public void SetImagesStatesWithCurrent(List<SetImageStatesDTO> imagesStates)
        {
            Write(tables =>
            {
                foreach (SetImageStatesDTO dto in imagesStates)
                {
                    // An index outside the list gives null and leaves the image with no current
                    // state. Example: three states with index 5 store current id 0.
                    SetStates(tables, dto.Image, dto.States, dto.States.ElementAtOrDefault(dto.CurrentStateIndex));
                }
            });
        }

        /// <summary>
        /// The images' states become those given; the last is the current one.
        /// </summary>
        public void SetImagesStates(Dictionary<IDBImageWrapper, IEnumerable<IDBImageStateWrapper>> imagesStates)
        {
            Write(tables =>
            {
                foreach (KeyValuePair<IDBImageWrapper, IEnumerable<IDBImageStateWrapper>> pair in imagesStates)
                {
                    List<IDBImageStateWrapper> states = pair.Value.ToList();
                    // An empty list clears the image's states and leaves current id 0.
                    SetStates(tables, pair.Key, states, states.LastOrDefault());
                }
            });
        }

        private static void SetStates(CatalogTables tables, IDBImageWrapper image, List<IDBImageStateWrapper> states, IDBImageStateWrapper current)
        {
            // An image missing from the catalogue is skipped.
            ImageRow row = FindImage(tables, image.Id);
            if (row != null)
            {
                // The list replaces the old one whole, and null entries are dropped. A state left
                // out becomes dangling unless another image, such as a virtual copy, still holds
                // it.
                row.StateIds = states.Where(x => x != null).Select(x => x.Id).ToList();
                row.CurrentStateId = current?.Id ?? 0;
            }
        }

        public IDBImageStateWrapper GetCurrentImageState(IDBImageWrapper image)
        {
            return Read(tables =>
            {
                // Both a missing image and an image without a current state end up looking for id
                // 0, which gives null unless some state has that id.
                long stateId = FindImage(tables, image.Id)?.CurrentStateId ?? 0;
                return ToWrapper(tables.States.FirstOrDefault(x => x.Id == stateId));
            });
        }

        public IDBImageStateWrapper GetImageStateByCloudId(string cloudId)
        {
            // Returns the first state with that cloud id, or null when none has it.
            return Read(tables => ToWrapper(tables.States.FirstOrDefault(x => x.CloudId == cloudId)));
        }

        public int GetStatesCount()
        {
            return Read(tables => tables.States.Count);
        }

        public void SetStateCloudInfo(IDBImageStateWrapper state, long updatedAt, long deletedAt, int syncStatus)
        {
            // The wrapper is updated first, even when no row matches its id.
            state.UpdatedAt = updatedAt;
            state.DeletedAt = deletedAt;
            state.SyncStatus = syncStatus;
            Write(tables =>
            {
                StateRow row = tables.States.FirstOrDefault(x => x.Id == state.Id);
                if (row != null)
                {
                    row.UpdatedAt = updatedAt;
                    row.DeletedAt = deletedAt;
                    row.SyncStatus = syncStatus;
                }
            });
        }

        /// <summary>
        /// States that no image holds any more.
        /// </summary>
        public List<IDBImageStateWrapper> GetCloudSyncDanglingImageStates()
        {
            // The result is built while the lock is held. Clearing it right after may find a
            // different set if states were bound in between.
            return Read(tables => DanglingStates(tables).Select(ToWrapper).ToList());
        }

        public void ClearCloudSyncDanglingHistoryStates()
        {
            Write(tables =>
            {
                HashSet<StateRow> dangling = DanglingStates(tables).ToHashSet();
                // Resources of the removed states become dangling only once this has run.
                // ClearCloudSyncDanglingResources should therefore follow it, not go before it.
                tables.States.RemoveAll(dangling.Contains);
            });
        }

        private static IEnumerable<StateRow> DanglingStates(CatalogTables tables)
        {
            // An image's current state counts as held even when it is missing from StateIds.
            // Images without a current state add 0 to the set.
            HashSet<long> held = tables.Images.SelectMany(x => x.StateIds.Append(x.CurrentStateId)).ToHashSet();
            // Materialised, so the caller gets a fixed list that later RemoveAll calls do not
            // change under it.
            return tables.States.Where(x => !held.Contains(x.Id)).ToList();
        }

        private static IDBImageStateWrapper ToWrapper(StateRow row)
        {
            // A null row gives null, which lets the lookups above return null when nothing
            // matches.
            return row == null ? null : new DBImageStateWrapper(DBCoreWrapper.Copy(row));
        }

        #endregion

        #region Resources

        public List<DBResourceWrapper> CreateResources(IEnumerable<Resource> resources)
        {
            return Write(tables => resources.Select(resource =>
            {
                ResourceRow row = new ResourceRow
                {
                    Id = _store.NewId(),
                    Path = resource.Path?.WinPath,
                    CloudId = resource.CloudId,
                    UpdatedAt = resource.UpdatedAt,
                    DeletedAt = resource.DeletedAt,
                    SyncStatus = resource.SyncStatus,
                };
                tables.Resources.Add(row);
                return ToWrapper(row);
            }).ToList());
        }

        public List<DBResourceWrapper> GetResourcesByHistoryStateID(long stateId)
        {
            return Read(tables =>
            {
                // An unknown state gives an empty list, and with it no resources.
                List<long> ids = tables.States.FirstOrDefault(x => x.Id == stateId)?.ResourceIds ?? new List<long>();
                // The result follows the resources table's order, not the order the ids were bound
                // in, and an id bound twice is returned once.
                return tables.Resources.Where(x => ids.Contains(x.Id)).Select(ToWrapper).ToList();
            });
        }

        public DBResourceWrapper GetResourceByCloudId(string cloudId)
        {
            // Returns the first match, or null when no resource has that cloud id.
            return Read(tables => tables.Resources.Where(x => x.CloudId == cloudId).Select(ToWrapper).FirstOrDefault());
        }

        public int GetResourcesCount()
        {
            return Read(tables => tables.Resources.Count);
        }

        public void SetResourceCloudInfo(DBResourceWrapper resource, long updatedAt, long deletedAt, int syncStatus)
        {
            Write(tables =>
            {
                // Appending the wrapper's own Row sets the caller's object as well as every stored
                // row with the same id. When no stored row matches, only the wrapper changes, but
                // the store is still saved.
                foreach (ResourceRow row in tables.Resources.Where(x => x.Id == resource.Id).Append(resource.Row))
                {
                    row.UpdatedAt = updatedAt;
                    row.DeletedAt = deletedAt;
                    row.SyncStatus = syncStatus;
                }
            });
        }

        /// <summary>
        /// Resources that no history state uses any more.
        /// </summary>
        public List<DBResourceWrapper> GetCloudSyncDanglingResources()
        {
            return Read(tables => DanglingResources(tables).Select(ToWrapper).ToList());
        }

        public void ClearCloudSyncDanglingResources()
        {
            Write(tables =>
            {
                HashSet<ResourceRow> dangling = DanglingResources(tables).ToHashSet();
                tables.Resources.RemoveAll(dangling.Contains);
            });
        }

        private static IEnumerable<ResourceRow> DanglingResources(CatalogTables tables)
        {
            HashSet<long> used = tables.States.SelectMany(x => x.ResourceIds).ToHashSet();
            return tables.Resources.Where(x => !used.Contains(x.Id)).ToList();
        }

        private static DBResourceWrapper ToWrapper(ResourceRow row)
        {
            return new DBResourceWrapper(DBCoreWrapper.Copy(row));
        }

        #endregion

        #region Cloud sync, previews, order

        public long GetLastSyncedAt(string name)
        {
            // A name never set reads as 0.
            return Read(tables => tables.LastSyncAt.TryGetValue(name, out long value) ? value : 0);
        }

        public void SetLastSyncedAt(string name, long value)
        {
            // Overwrites any earlier value for that name.
            Write(tables => tables.LastSyncAt[name] = value);
        }

        public bool HasHighQualityPreview(string previewId)
        {
            // Uses the previews' lock, not the catalogue's. An unknown id and an id marked false
            // both give false.
            lock (_previewStore.SyncRoot)
            {
                return _previewStore.Tables.Previews.TryGetValue(previewId, out bool isHighQuality) && isHighQuality;
            }
        }

        public bool UpdatePreviewHighQuality(string previewId)
        {
            lock (_previewStore.SyncRoot)
            {
                // Adds the id when absent. Only the previews' database is saved, and the result is
                // always true.
                _previewStore.Tables.Previews[previewId] = true;
                _previewStore.Save();
                return true;
            }
        }

        public DBFilterWrapper UpdateCollectionOrder(long id, float order)
        {
            return Write(tables =>
            {
                // Looks at every filter, albums and smart filters alike. An unknown id gives null,
                // yet the store is still saved.
                FilterRow row = tables.Filters.FirstOrDefault(x => x.Id == id);
                if (row == null)
                {
                    return null;
                }
                // Any value is kept, fractions included. GetRefFolders sorts by this kind of
                // order, and AddRefFolder and CreateFilter place new entries after the highest
                // one.
                row.Order = order;
                return new DBFilterWrapper(DBCoreWrapper.Copy(row));
            });
        }

        public DBRefFolderWrapper UpdateRefFolderOrder(long id, float order)
        {
            return Write(tables =>
            {
                // An unknown id gives null, yet the store is still saved.
                RefFolderRow row = tables.RefFolders.FirstOrDefault(x => x.Id == id);
                if (row == null)
                {
                    return null;
                }
                row.Order = order;
                return new DBRefFolderWrapper { Id = row.Id, PathId = row.PathId, Order = row.Order };
            });
        }

        #endregion
    }
}
