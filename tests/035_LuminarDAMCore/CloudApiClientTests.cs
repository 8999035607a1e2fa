/*
 * Builds a CloudApiClient on plain service objects with a mocked application info and checks its
 * behavior with the cloud service offline. Uploading and downloading a thumbnail both give null,
 * while listing all images throws HttpRequestException.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using Common.Web.Cloud.Services;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class CloudApiClientTests
    {
        [Fact]
        public async Task OfflineService_GivesNoUpload_AndItsListsFail()
        {
            var client = new CloudApiClient(Mock.Of<IApplicationInfo>(), new AlbumService(), new ImageService(), new StateService(),
                new ThumbnailService(), new LastUpdatesService(), new ResourceService(), new ClearDataService());
            var image = new Mock<IDAMImageModel>();
            // Only Guid and FileName are set on the image's database record.
            image.Setup(x => x.DBImage).Returns(new DBImageWrapper { Guid = "g", FileName = "a.jpg" });

            Assert.Null(await client.UploadImageAsync(image.Object, "s", null, null, null, null));
            Assert.Null(await client.DownloadThumbnailAsync(default, default, "g", "s"));
            await Assert.ThrowsAsync<HttpRequestException>(() => client.GetAllImagesAsync());
        }
    }
}
