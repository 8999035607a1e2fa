/*
 * Alongside the frame size and duration, the interface reports a video's rotation angle and takes
 * the file's path when playback fails or a codec is missing.
 */
using System;
using System.Threading.Tasks;
using Common.ImageProcessing.Primitives;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Reads a video file's frame size and duration.
    /// </summary>
    public interface IVideoFilesHelper
    {
        IntSize GetVideoSize(string videoPath);

        TimeSpan GetVideoDuration(string videoPath);

        int GetRotateAngle(string videoFilePath);

        void HandleVideoPlaybackError(string videoFilePath);

        /// <summary>
        /// The only asynchronous member, so callers await the bool it returns.
        /// </summary>
        Task<bool> HandleMissingVideoCodecAsync(string videoFilePath);
    }
}
