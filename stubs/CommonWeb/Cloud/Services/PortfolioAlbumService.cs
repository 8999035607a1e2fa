// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here:
// every call fails as it does when the service cannot be reached.
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Web.Cloud.DataModels;

namespace Common.Web.Cloud.Services
{
    /// <summary>
    /// The portfolio service's web gallery albums.
    /// </summary>
    public class PortfolioAlbumService : OfflineService
    {
        public Task<PortfolioNewAlbum> AddNewAlbumAsync(PortfolioAlbumRequestWrapper album, CancellationToken cancellationToken) => Offline<PortfolioNewAlbum>();

        public Task PublishAlbumAsync(string albumId, PortfolioAlbumPublishRequestWrapper request, CancellationToken cancellationToken) => Offline();

        public Task<List<PortfolioAlbum>> GetAllAlbumsAsync(CancellationToken cancellationToken) => Offline<List<PortfolioAlbum>>();

        public Task<bool> DeleteAlbumAsync(string albumId, CancellationToken cancellationToken) => Offline<bool>();
    }
}
