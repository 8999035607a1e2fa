/*
 * Starts the native MIPL library on a background thread while the caller waits, and throws if
 * start-up fails. It later tears the library down or clears its cache, depending on that outcome.
 * InitMipl sets the shared _isMiplInited flag, and both CleanCache and MiplTearDown read it, so
 * they act on its result and belong after it. The static members pass run configuration and
 * version queries straight to MiplInit.
 */
using Common.Files.Helpers;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Infrastructure.Common;
using MiplWrapper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Luminar.DAM.AppBase.Models;

/// <summary>
/// Class that defines main method that should be run at app startup.
/// </summary>
public class AppInitializerModel
{
    #region  Constructors

    public AppInitializerModel() { }

    #endregion

    #region Constants

    private const string MiplDataFolderName = "mipl";
    private const string CacheDirFolderName = "CacheDir";

    #endregion

    #region Fields

    /// <summary>
    /// Written on a thread-pool thread inside InitMipl and read afterwards on the calling thread;
    /// it is false until initialization reports NoError.
    /// </summary>
    private volatile bool _isMiplInited;
    /// <summary>
    /// Set only when Initialize throws. When Initialize returns an error code instead, this is not
    /// set and the thrown message ends right after "failed.".
    /// </summary>
    private string _errorMessage;

    #endregion

    #region Methods

    public void InitMipl(DAMPathsProvider pathsProvider, ApplicationIDEnum applicationIDEnum, Action<string, int, string> captureSentryMessage)
    {
        var appID = GetMiplContext(applicationIDEnum);
        // Wait blocks the caller until the work finishes. Exceptions from Initialize are caught
        // inside, so Wait does not rethrow them and the flag check below decides the outcome.
        Task.Run(() =>
        {
            var appData = Path.Combine(pathsProvider.GetAppSettingsFolder(), MiplDataFolderName);
            // The data folder, the app settings folder plus "mipl", is created before MiplInit
            // receives it.
            DirectoryOperationsHelper.CreateDirectory(appData);

            try
            {
                _isMiplInited = MiplInit.Initialize(appID, appData, captureSentryMessage) == MiplInitErrorCode.NoError;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                Log.Fatal(ex);
                _isMiplInited = false;
            }

        }).Wait();

        if (!_isMiplInited)
        {
            throw new Exception($"MIPL initialization failed. {_errorMessage}");
        }
    }

    public static void SetMLRunConfig(ModelRunConfig config)
    {
        MiplInit.SetMLRunConfig(config);
    }

    public static FrameworkConfig GetMLRunFramework()
    {
        return MiplInit.GetMLRunFramework();
    }

    public string GetMiplStateVersion()
    {
        return MiplInit.GetStateVersionString();
    }

    public static List<FrameworkVersion> GetFrameworkVersions()
    {
        return MiplInit.GetFrameworkVersions();
    }

    public void CleanCache(DAMPathsProvider pathsProvider)
    {
        // Runs only when MIPL did not start; after a successful init the cache folder,
        // settings/mipl/CacheDir, is left in place.
        if (!_isMiplInited)
        {
            var cacheFolder = GetCacheDirectory(pathsProvider.GetAppSettingsFolder());
            DirectoryOperationsHelper.SafeDeleteDirectory(cacheFolder);
        }
    }

    public void MiplTearDown()
    {
        if (_isMiplInited)
        {
            MiplInit.TearDown();
        }
    }

    private MiplContext GetMiplContext(ApplicationIDEnum applicationIDEnum)
    {
        // Only SydalinMac5 gets its own context. Every other application ID falls back to the
        // non-Lr context.
        return applicationIDEnum switch
        {
            ApplicationIDEnum.SydalinMac5 => MiplContext.ContextLrMac5,
            _ => MiplContext.ContextNonLr,
        };
    }

    private string GetCacheDirectory(string appData)
    {
        var cacheFolder = Path.Combine(appData, MiplDataFolderName, CacheDirFolderName);
        DirectoryOperationsHelper.CreateDirectory(cacheFolder);
        return cacheFolder;
    }

    #endregion
}
