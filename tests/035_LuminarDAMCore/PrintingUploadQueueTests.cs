using System;
using System.Threading;
using System.Threading.Tasks;
using Luminar.DAM.Core.Exceptions;
using Luminar.DAM.Core.Models.Export;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// The upload of photos for lab printing: no more uploads at once than allowed, the ids in the
    /// photos' order, and the first failure stopping the rest as an upload error.
    /// </summary>
    public class PrintingUploadQueueTests
    {
        [Fact]
        public async Task Uploads_KeepTheLimit_AndTheOrder_AndAFailureStopsTheRest()
        {
            int running = 0, most = 0, uploaded = 0;
            async Task<string> Upload(int item, CancellationToken token)
            {
                most = Math.Max(most, Interlocked.Increment(ref running));
                await Task.Delay(10 * (5 - item), token);
                Interlocked.Decrement(ref running);
                return "id" + item;
            }

            var ids = await PrintingUploadQueue.UploadAsync(new[] { 1, 2, 3, 4 }, Upload, 2, () => Interlocked.Increment(ref uploaded), CancellationToken.None);
            Assert.Equal(new[] { "id1", "id2", "id3", "id4" }, ids);
            Assert.Equal(2, most);
            Assert.Equal(4, uploaded);

            var started = 0;
            var error = await Assert.ThrowsAsync<WebUploadException>(() => PrintingUploadQueue.UploadAsync(new[] { 1, 2, 3 },
                (item, token) => Interlocked.Increment(ref started) == 1 ? throw new InvalidOperationException("refused") : Task.FromResult("id"),
                1, null, CancellationToken.None));
            Assert.Equal("refused", error.InnerException.Message);
            Assert.Equal(1, started);
        }
    }
}
