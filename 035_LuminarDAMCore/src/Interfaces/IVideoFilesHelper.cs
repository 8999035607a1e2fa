using System;
using System.Drawing;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Reads a video file's frame size and duration.
    /// </summary>
    public interface IVideoFilesHelper
    {
        Size GetVideoSize(string videoPath);

        TimeSpan GetVideoDuration(string videoPath);
    }
}
