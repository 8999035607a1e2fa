/*
 * Wraps a MIPL smart-search processor for the current catalog folder: InitModels builds and loads
 * it, IndexImage adds images, RemoveImage drops them and Search queries it by text prompt. IsInit
 * gates indexing and searching, and Search blocks for up to about a minute waiting for it. Each
 * image stores the version it was indexed with, and IndexImage picks up images whose stored
 * version differs from SmartSearchVersion. Stopwatches exist only when performance profiling is
 * on.
 */
using System.Diagnostics;
using System.IO;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.ModelListeners;
using MiplWrapper;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Models.Search;

public class SmartSearchWrapper
{
    /// <summary>
    /// With the one-second timeout, WaitForInit checks at most 60 times, so Search waits up to
    /// about 60 seconds for initialization.
    /// </summary>
    private const int MaxIdleTimes = 60;
    private readonly TimeSpan _idleNotInitTimeout = TimeSpan.FromSeconds(1.0);
    
    private readonly IDAMSettings _settings;
    private readonly AttributesCommandManager _attributesCommandManager;
    private string _mapPath;
    private string _vectorsPath;
    private SmartSearchProcessorWrapper _search;

    private IPerformanceLogger _performanceLogger;
    private Stopwatch _indexStopwatch;
    private Stopwatch _readThumbnailStopwatch;
    private Stopwatch _fullIndexationStopwatch;

    private string _catalogFolderPath;

    public bool IsIndexing { get; private set; }
    public bool IsInit { get; private set; }

    /// <summary>
    /// Read once from the native library and compared with each image's stored indexed version.
    /// </summary>
    public int  SmartSearchVersion { get; private set; }
    
    public SmartSearchWrapper(IDAMSettings settings)
    {
        _settings = settings;
        SmartSearchVersion = SmartSearchInit.GetVersion();
        _attributesCommandManager = CommandMediatorContainer.
            Instance.GetMediator<IDAMCommandMediatorContainer>().AttributesCommands;

    }

    /// <summary>
    /// Only clears the flag; the processor and folder path stay, so InitModels sets IsInit again
    /// only for a different catalog folder.
    /// </summary>
    public void ResetInitialization()
    {
        IsInit = false;
    }

    public void Save()
    {
        _search?.Save();
    }

    private void Init()
    {
        // Saves the processor being replaced, so the previous catalog's index is written before a
        // new one is created.
        Save();

        _indexStopwatch = CreateStopwatch();
        _readThumbnailStopwatch = CreateStopwatch();
        _fullIndexationStopwatch = CreateStopwatch();
        _performanceLogger ??= LoggersFactory.CreatePerformanceLogger();
        _performanceLogger.WriteLogStart("Init SmartSearch MIPL", false);
        _search = new SmartSearchProcessorWrapper(_catalogFolderPath);
        _performanceLogger.WriteLogEnd("Init SmartSearch MIPL");
        _mapPath = Path.Combine(_catalogFolderPath, "map.dat");
        _vectorsPath = Path.Combine(_catalogFolderPath, "vectors.dat");
    }

    public void InitModels(IDAMCatalogPathsProvider catalogPathsProvider)
    {
        string currentCatalogFolderPath = catalogPathsProvider.GetCurrentCatalogFolderPath();
        // Rebuilds only on the first call or when the catalog folder has changed; repeat calls for
        // the same folder do nothing.
        if (_search == null || currentCatalogFolderPath != _catalogFolderPath)
        {
            _catalogFolderPath = currentCatalogFolderPath;
            Init();
            _search.Load();
            IsInit = true;
        }
    }

    
    public bool IndexImage(IDAMImageModel image)
    {
        bool imageIndexed = false;
        if (IsInit)
        {
            _fullIndexationStopwatch?.Start();

            try
            {
                // Skips images already indexed with the current version, videos, trashed or
                // removed images, and images whose file is missing.
                if (image.SmartSearchIndexedVersion != SmartSearchVersion && 
                    !image.IsVideo && !image.IsTrashed && !image.IsRemoved && image.GetIsImageExist())
                {
                    string path = image.GetPath().PathToFile;
                    if (IsInit)
                    {
                        if (!image.IsRemoved)
                        {
                            _indexStopwatch?.Start();

                            MiplImageInfo imageInfo = new() { Height=224, Width=224, Id = image.Guid, Path = path };
                            _search.Index(imageInfo);
                            // Records the version on the image and saves the index after every
                            // image, so progress persists even if a later image fails.
                            image.SetSmartSearchIndexed(SmartSearchVersion);
                            Save();
                            _indexStopwatch?.Stop();
                            imageIndexed = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            _fullIndexationStopwatch?.Stop();
        }

        return imageIndexed;
    }

    public void StartIndexationPerformanceLog()
    {
        _performanceLogger ??= LoggersFactory.CreatePerformanceLogger();
        _performanceLogger.WriteLogStart("Indexation", false);
    }

    public void EndIndexationPerformanceLog()
    {
        _performanceLogger?.WriteLogEnd("Indexation");
        _performanceLogger?.WriteLogEnd($"Thumbnail time: {_readThumbnailStopwatch?.ElapsedMilliseconds} ms" +
                                      $" || Index image time: {_indexStopwatch?.ElapsedMilliseconds} ms" +
                                      $" || Full time {_fullIndexationStopwatch?.ElapsedMilliseconds} ms");
    }

    public void RemoveImage(IDAMImageModel image)
    {
        if (_search != null)
        {
            _search.Remove(image.Guid);

            // Only trashed or lost images have their stored version cleared; other removed images
            // keep it.
            if (image.IsTrashed || image.IsLost)
            {
                image.SetSmartSearchIndexed(0);
            }
        }
    }


    /// <summary>
    /// Returns true only when map.dat and vectors.dat both exist and are non-empty; otherwise both
    /// are deleted, so a lone or empty file never remains. Exceptions are logged and give false.
    /// </summary>
    public bool CheckSmartSearchDBExists()
    {
        try
        {
            if (!File.Exists(_mapPath) || !File.Exists(_vectorsPath))
            {
                FileSystemHelper.DeleteFileIfExists(_mapPath);
                FileSystemHelper.DeleteFileIfExists(_vectorsPath);
                return false;
            }

            if (new FileInfo(_mapPath).Length == 0 || new FileInfo(_vectorsPath).Length == 0)
            {
                FileSystemHelper.DeleteFileIfExists(_mapPath);
                FileSystemHelper.DeleteFileIfExists(_vectorsPath);
                return false;
            }
        }
        catch (Exception e)
        {
            Log.Error(e);
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Writing zero clears each stored version, so it no longer matches a nonzero
    /// SmartSearchVersion and IndexImage will index the image again.
    /// </summary>
    public void ResetIndexedImages(IEnumerable<IDAMImageModel> images)
    {
        foreach (IDAMImageModel image in images)
        {
            image.SetSmartSearchIndexed(0);
        }
    }
    
    /// <summary>
    /// If initialization does not complete within the wait, returns an empty list without ending
    /// the Search log entry.
    /// </summary>
    public List<MiplSearchableImage> Search(string prompt)
    {
        List<MiplSearchableImage> results = [];
        Stopwatch stopwatchSearch = new Stopwatch();
        _performanceLogger ??= LoggersFactory.CreatePerformanceLogger();
        _performanceLogger.WriteLogStart("Search", false);
        WaitForInit();
        if (IsInit)
        {
            stopwatchSearch.Start();
            results = _search.SearchFile(prompt, _settings.MaxResults, _settings.MaxDistance);
            stopwatchSearch.Stop();
            _performanceLogger.WriteLogEnd("Search");
            if (!Debugger.IsAttached && LogSettings.IsProfilePerformance)
            {
                // Per-result logging runs on a background task, only when profiling is on and no
                // debugger is attached.
                Task.Run(() => Log044ResultsByPromt(prompt, stopwatchSearch.ElapsedMilliseconds, results));
            }
        }

        return results;
    }

    private void Log044ResultsByPromt(string prompt, long time, List<MiplSearchableImage> results)
    {
        Log.Info($"prompt: \"{prompt}\" search time: {time} ms");
        foreach (var image in results)
        {
            Log.Info($"Path: {image.Id} || Dist: {image.Distance}");
        }
    }

    /// <summary>
    /// Returns null when profiling is off, which is why every stopwatch use is null-conditional.
    /// </summary>
    private Stopwatch CreateStopwatch()
    {
        if (!LogSettings.IsProfilePerformance)
        {
            return null;
        }

        return new Stopwatch();
    }

    /// <summary>
    /// Blocks the calling thread, checking IsInit once per second, and returns as soon as it is set
    /// or after MaxIdleTimes checks.
    /// </summary>
    private void WaitForInit()
    {
        for (int i = 0; !IsInit && i < MaxIdleTimes; i++)
        {
            Task.Delay(_idleNotInitTimeout).Wait();
        }
    }
}
