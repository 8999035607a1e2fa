/*
 * Keeps a local copy of the user's portfolio albums and wraps IPortfolioApi calls for album
 * creation, publishing, deletion and image upload. Each refresh replaces the album list as a
 * whole. The differences from the previous list are reported through AlbumsChanged as added,
 * removed and updated albums. Delete and user lookup catch and log exceptions and report failure
 * through their return value. Create, publish, presign and upload let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Files.Helpers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.Cloud.DataModels;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Managers;

public class PortfolioManager
{
    private readonly IPortfolioApi _portfolioApi;
    /// <summary>
    /// Serializes the swap of _albums and the change notification between concurrent refreshes. The
    /// network fetch itself runs outside this semaphore.
    /// </summary>
    private readonly SemaphoreSlim _refreshSemaphore = new(1, 1);
    private List<PortfolioAlbum> _albums = [];

    public event Action<AlbumsChangedEventArgs> AlbumsChanged;

    /// <summary>
    /// Returns the live list reference. A refresh points the field at the list returned by the API,
    /// so callers holding an earlier reference keep the old list.
    /// </summary>
    public List<PortfolioAlbum> Albums => _albums;

    public PortfolioManager(IPortfolioApi portfolioApi)
    {
        _portfolioApi = portfolioApi;
    }

    public async Task<PortfolioNewAlbum> CreateNewAlbumAsync(string albumName, string author, CancellationToken cancellationToken = default)
    {
        // Every album created here gets a fixed description and has download and metadata display
        // turned on.
        return await _portfolioApi.AddNewAlbumAsync(albumName, author, "Album created from Desktop Luminar Neo", allowDownload: true, showMetadata: true, cancellationToken);
    }

    public async Task PublishAlbumAsync(string albumId, CancellationToken cancellationToken = default)
    {
        await _portfolioApi.PublishAlbumAsync(albumId, cancellationToken);
    }

    public async Task<bool> DeleteAlbumAsync(PortfolioAlbum album, CancellationToken cancellationToken = default)
    {
        var result = false;
        try
        {  
            // result becomes true once the delete call completes without throwing and the refresh
            // has run. RefreshAlbumsAsync catches its own errors, so only a failing delete leads
            // to false.
            await _portfolioApi.DeleteAlbumAsync(album.AlbumId, cancellationToken);
            await RefreshAlbumsAsync(cancellationToken);
            result = true;
        }
        catch (Exception e)
        {
            Log.Error("Error delete portfolio album", e);
        }
        return result;
    }

    public async Task<PortfolioImagePresignResponseWrapper> PresignImageAsync(Dictionary<IDAMImageModel, FileInfo> images, string albumId, CancellationToken cancellationToken)
    {
        return await _portfolioApi.PresignImageAsync(CreatePortfolioImageRequestWrapper(images), albumId, cancellationToken);
    }

    public async Task UploadToPresignedUrlAsync(PortfolioImagePresignResponse response, Stream imageStream, CancellationToken cancellationToken)
    {
       await _portfolioApi.UploadToPresignedUrlAsync(response.UploadUrl, imageStream, cancellationToken);
    }

    #region Private Methods

    private PortfolioImageRequestWrapper CreatePortfolioImageRequestWrapper(Dictionary<IDAMImageModel, FileInfo> images)
    {
        // Always returns a wrapper with an initialized list. A null or empty dictionary gives a
        // request with zero images rather than null.
        var requests = new PortfolioImageRequestWrapper {Images = []};
        if (images is {Count: > 0 })
        {
            images.ForEachNullSafe(i =>
            {
                var request = CreateImagePresignRequest(i.Key, i.Value);
                // Entries whose model or attribute model is null are dropped, so the request may
                // hold fewer images than the dictionary.
                if (request != null)
                {
                    requests.Images.Add(request);
                }
            });
        }
        return requests;
    }

    private PortfolioImagePresignRequest CreateImagePresignRequest(IDAMImageModel imageModel, FileInfo info)
    {
        if (imageModel == null || imageModel.ImageAttributesModel == null)
        {
            return null;
        }

        // Camera and lens fields come from the attribute model, EXIF values from the image model's
        // helpers, and file size and MIME type from the file on disk. Location is always sent
        // empty. DateTaken gets a literal 'T' separator and a literal 'Z' suffix, and the time
        // itself is not converted.
        return new PortfolioImagePresignRequest
        {
            CameraMake = imageModel.ImageAttributesModel.CameraName,
            CameraModel = imageModel.ImageAttributesModel.CameraModel,
            DateTaken = imageModel.ImageAttributesModel.GetImageDateTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
            FileName = imageModel.GetFileNameWithoutExtension(),
            FileSize = info.Length,
            MimeType = MimeMapping.GetMimeType(info.FullName),
            LensModel = imageModel.ImageAttributesModel.LensMaker,
            LocationLat = null,
            LocationLon = null,
            Height = imageModel.Height,
            Width = imageModel.Width,
            Exif = new PortfolioImageExifAttributes
            {
                Aperture = imageModel.GetApertureAsString(),
                ExposureValue = imageModel.GetExposureValue(),
                FocalLength = imageModel.GetFocalLength(),
                Iso = imageModel.GetISO(),
                ShutterSpeed = imageModel.GetShutterSpeedAsString(),
                WhiteBalance = imageModel.GetWhiteBalance()
            }
        };
    }

    internal async Task InitAlbumsAsync()
    {
        // The empty list means the following refresh reports every fetched album as added. This
        // call passes no cancellation token.
        _albums = [];
        await RefreshAlbumsAsync();
    }

    #endregion

    public async Task<PortfolioUser> GetUserAsync(CancellationToken cancellationToken = default)
    {
        PortfolioUser sharingUser = null;
        try
        {
            sharingUser = await _portfolioApi.GetUserInfoAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            Log.Error("Error getting user for portfolio", ex);
        }
        return sharingUser;
    }
    
    #region Refresh Albums
    
    public async Task RefreshAlbumsAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            var newAlbums = await _portfolioApi.GetAllAlbumsAsync(cancellationToken);
            // A null result leaves the current list and subscribers untouched.
            if (newAlbums == null)
                return;

            await _refreshSemaphore.WaitAsync(cancellationToken);
            try
            {
                var oldAlbums = _albums.ToList();
                // The diff runs before the swap. An AlbumId that occurs twice in either list makes
                // ToDictionary in DetectChanges throw. The catch below then logs it, and _albums
                // keeps its previous contents.
                var changesInfo = DetectChanges(oldAlbums, newAlbums);
                _albums = newAlbums;
                
                if (changesInfo.HasChanges)
                {
                    // Handlers run synchronously on the refreshing thread while the semaphore is
                    // still held. They run only when at least one album was added, removed or
                    // updated.
                    AlbumsChanged?.Invoke(changesInfo);
                }
            }
            finally
            {
                _refreshSemaphore.Release();
            }
        }
        catch (Exception ex)
        {
            Log.Error("Error refreshing portfolio albums", ex);
        }
    }

    private AlbumsChangedEventArgs DetectChanges(List<PortfolioAlbum> oldAlbums, List<PortfolioAlbum> newAlbums)
    {
        // Albums are matched by AlbumId only. Example: old {A: 3 images, B: 5} and new {B: 6, C:
        // 0} give added [C], removed [A], updated [B]. A change in any field other than
        // ImagesCount, such as the name, is not reported.
        var oldDict = oldAlbums.ToDictionary(a => a.AlbumId);
        var newDict = newAlbums.ToDictionary(a => a.AlbumId);

        var addedAlbums = newAlbums.Where(a => !oldDict.ContainsKey(a.AlbumId)).ToList();
        var removedAlbums = oldAlbums.Where(a => !newDict.ContainsKey(a.AlbumId)).ToList();
        var updatedAlbums = newAlbums.Where(newAlbum =>
                                                oldDict.TryGetValue(newAlbum.AlbumId, out var oldAlbum) && 
                                            oldAlbum.ImagesCount != newAlbum.ImagesCount)
            .ToList();

        return new AlbumsChangedEventArgs(addedAlbums, removedAlbums, updatedAlbums);
    }
    #endregion
}
