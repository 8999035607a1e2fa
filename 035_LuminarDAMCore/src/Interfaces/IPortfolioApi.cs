/*
 * Async client for portfolio web albums: it creates, publishes, lists and deletes albums, reads
 * user info, and uploads images. An upload has two steps: first presign the image, then send a
 * stream to an upload URL.
 */
using Common.Web.Cloud.DataModels;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Luminar.DAM.Core.Interfaces
{
    public interface IPortfolioApi
    {
        Task<bool> DeleteAlbumAsync(string albumName, CancellationToken cancellationToken = default);

        /// <summary>
        /// allowDownload and showMetadata are album options set when the album is created.
        /// </summary>
        Task<PortfolioNewAlbum> AddNewAlbumAsync(
            string albumName,
            string authorName,
            string description,
            bool allowDownload,
            bool showMetadata,
            CancellationToken cancellationToken = default);
        
        Task PublishAlbumAsync(
            string albumId,
            CancellationToken cancellationToken = default);

        Task<List<PortfolioAlbum>> GetAllAlbumsAsync(CancellationToken cancellationToken = default);

        Task<PortfolioUser> GetUserInfoAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike the other calls, both upload steps require a cancellation token with no default.
        /// </summary>
        Task<PortfolioImagePresignResponseWrapper> PresignImageAsync(
            PortfolioImageRequestWrapper request,
            string albumId,
            CancellationToken cancellationToken);

        Task UploadToPresignedUrlAsync(
            string uploadUrl,
            Stream imageStream,
            CancellationToken cancellationToken);
    }
}
