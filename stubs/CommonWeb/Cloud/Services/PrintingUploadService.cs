// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here:
// every call fails as it does when the service cannot be reached.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Web.Cloud.DataModels;

namespace Common.Web.Cloud.Services
{
    /// <summary>
    /// The print lab's uploads: where to upload a photo to print, and the upload itself.
    /// </summary>
    public class PrintingUploadService : OfflineService
    {
        public Task<PrintingUploadUrlResponse> RequestUploadUrlAsync(string fileName, long fileSize, string mimeType) => Offline<PrintingUploadUrlResponse>();

        public Task UploadToPresignedUrlAsync(string uploadUri, Stream stream, CancellationToken cancellationToken) => Offline();
    }
}
