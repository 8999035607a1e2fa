/*
 * Runs MiplImageReader against real files written to a temporary folder for each test: a small
 * valid PNG, a missing path and a four-byte file. OpenImage returns a result whose GetData gives
 * an error code, plus an image only on success. The test disposes any image it receives. The two
 * cancel methods hand back the reader itself.
 */
using System;
using System.IO;
using MiplWrapper;
using Xunit;

namespace Tests.MiplWrapper
{
    public class MiplImageReaderTests : IDisposable
    {
        // A 3 x 2 RGB PNG.
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAF0lEQVR4nGP4z8DAAMFcInIaRjZuAVEAM1kEwOQkmMsAAAAASUVORK5CYII=";

        /// <summary>
        /// One folder per test instance. Dispose removes it recursively, together with every file
        /// Write put there.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly MiplImageReader _reader = new MiplImageReader(new ResultFactory(), null);

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Writes the bytes into the test folder and returns the full path for OpenImage.
        /// </summary>
        private string Write(string name, byte[] content)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        [Fact]
        public void OpenImage_ReadsTheFileAtItsOwnSize()
        {
            string path = Write("small.png", Convert.FromBase64String(Png));

            // The 3 by 2 size checked below comes from the file, not from the numeric argument.
            MiplImageLoadResult result = _reader.OpenImage(path, 7).GetData();

            Assert.True(result.LoadResult == MiplReaderErrorCode.IR_OK);
            var image = (MiplImage)result.Image;
            Assert.Equal(3, image.GetWidth());
            Assert.Equal(2, image.GetHeight());
            Assert.Equal(MiplImageLoadStateEnum.Loaded, image.GetLoadState());
            // The caller owns the returned image and disposes it.
            image.Dispose();
        }

        [Fact]
        public void OpenImage_ReportsAMissingFileAndAnUnreadableOne_WithoutAnImage()
        {
            MiplImageLoadResult missing = _reader.OpenImage(Path.Combine(_folder, "none.png"), 1).GetData();
            // Four arbitrary bytes do not form a supported image format.
            MiplImageLoadResult unreadable = _reader.OpenImage(Write("text.png", new byte[] { 1, 2, 3, 4 }), 2).GetData();

            Assert.True(missing.LoadResult == MiplReaderErrorCode.IR_FILE_NOT_EXIST);
            Assert.True(unreadable.LoadResult == MiplReaderErrorCode.IR_NOT_SUPPORTED_FORMAT);
            Assert.True(unreadable.LoadResult != MiplReaderErrorCode.IR_OK);
            // Neither failure returns an image, so a caller has to check LoadResult before using
            // Image.
            Assert.Null(missing.Image);
            Assert.Null(unreadable.Image);
        }

        [Fact]
        public void CancelLoad_AndCancelAllTasks_HandBackTheReader()
        {
            // Both results are the reader instance itself, compared by reference.
            Assert.Same(_reader, _reader.CancelLoad(5).GetData());
            Assert.Same(_reader, _reader.CancelAllTasks().GetData());
        }
    }
}
