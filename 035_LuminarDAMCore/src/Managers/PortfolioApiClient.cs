/*
 * Implements IPortfolioApi as a thin adapter over three portfolio services. Album calls go to the
 * album service, user info goes to the user service, and image presign and upload go to the image
 * service. Only album creation and publishing build request objects here. Every other method
 * passes its arguments through and returns the service's task as is, so errors and cancellation
 * come straight from the services. An image upload takes two steps: presign against an album, then
 * send the stream to the returned upload URL.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Web.Cloud.DataModels;
using Common.Web.Cloud.Services;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Managers;

public class PortfolioApiClient : IPortfolioApi
{
    private readonly PortfolioAlbumService _albumService;
    private readonly PortfolioImageService _imageService;
    private readonly PortfolioUserService _userService;

    public PortfolioApiClient(PortfolioAlbumService albumService, PortfolioImageService imageService, PortfolioUserService userService)
    {
        _albumService = albumService;
        _imageService = imageService;
        _userService = userService;
    }

    public Task<PortfolioNewAlbum> AddNewAlbumAsync(string albumName, string authorName, string description, bool allowDownload, bool showMetadata, CancellationToken cancellationToken = default)
    {
        // The caller's flags go into the album settings. New albums are always requested with
        // visibility "public", whatever the arguments are.
        var albumRequest = new PortfolioAlbumRequestWrapper
        {
            Name = albumName,
            AuthorName = authorName,
            Description = description,
            Settings = new PortfolioAlbumSettings
            {
                AllowDownload = allowDownload,
                ShowMetadata = showMetadata
            },
            Visibility = "public"
        };
        return _albumService.AddNewAlbumAsync(albumRequest, cancellationToken);
    }

    public async Task PublishAlbumAsync(string albumId, CancellationToken cancellationToken = default)
    {
        // Publishing sends only a visibility change to "link". The album is identified by the
        // albumId passed to the service call, not by the request body.
        var requst = new PortfolioAlbumPublishRequestWrapper
        {
            Visibility = "link"
        };
        await _albumService.PublishAlbumAsync(albumId, requst, cancellationToken);
    }

    public Task<PortfolioUser> GetUserInfoAsync(CancellationToken cancellationToken = default)
    {
        return _userService.GetUserInfoAsync(cancellationToken);
    }

    public Task<List<PortfolioAlbum>> GetAllAlbumsAsync(CancellationToken cancellationToken = default)
    {
        return _albumService.GetAllAlbumsAsync(cancellationToken);
    }
    
    public Task<bool> DeleteAlbumAsync(string albumId, CancellationToken cancellationToken = default)
    {
        return _albumService.DeleteAlbumAsync(albumId, cancellationToken);
    }

    public Task<PortfolioImagePresignResponseWrapper> PresignImageAsync(PortfolioImageRequestWrapper request, string albumId, CancellationToken cancellationToken)
    {
        return _imageService.PresignImageAsync(request, albumId, cancellationToken);
    }

    public Task UploadToPresignedUrlAsync(string uploadUrl, Stream imageStream, CancellationToken cancellationToken)
    {
        return _imageService.UploadToPresignedUrlAsync(uploadUrl, imageStream, cancellationToken);
    }
}
