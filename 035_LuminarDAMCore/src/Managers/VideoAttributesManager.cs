/*
 * Fills in missing duration and frame size for video models. Values come from stored EXIF data
 * when available, otherwise from probing the file through the video helper, and stored metadata is
 * refilled for any video that needed a probe. UpdateVideosMetadata runs this on a background task,
 * and each new call or StopUpdate cancels the previous run. ForceUpdateVideosMetadata runs it
 * synchronously with no cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Extensions;
using Common.Settings;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Metadata;

namespace Luminar.DAM.Core.Managers;

public class VideoAttributesManager : IVideoAttributesManager
{
    private readonly IVideoFilesHelper _videoHelper;
    private readonly MetadataModel _exivUpdateModel;
    private CancellationTokenSource _cts = new();

    public VideoAttributesManager(IVideoFilesHelper videoPreviewLoader, IDBManager dbManager, IImagesManager imagesManager, IExifLoader exifLoader, IEventMediatorContainer mediatorContainer, IFilePathsModel blackListManager, ICommonSettings commonSettings)
    {
        _videoHelper = videoPreviewLoader;
        _exivUpdateModel = new MetadataModel(dbManager, imagesManager, exifLoader, mediatorContainer, blackListManager);
    }

    public void StopUpdate()
    {
        _cts?.Cancel();
    }

    public void UpdateVideosMetadata(IEnumerable<IDAMImageModel> imageModels)
    {
        // The field is replaced before the task starts, so StopUpdate and later calls cancel this
        // run. The local cts keeps the task bound to its own token.
        _cts?.Cancel();
        var cts = new CancellationTokenSource();
        _cts = cts;
        
        // The filter is lazy. HasItems evaluates it here, and the background task enumerates the
        // caller's sequence again.
        var videoModels = imageModels.Where(x => x.IsVideo);
        if (!cts.IsCancellationRequested && videoModels.HasItems())
        {
            Task.Run(() => UpdateVideosMetadata(videoModels, cts.Token));
        }
    }

    public void ForceUpdateVideosMetadata(IEnumerable<IDAMImageModel> videos)
    {
        UpdateVideosMetadata(videos, CancellationToken.None);
    }
    
    private void UpdateVideosMetadata(IEnumerable<IDAMImageModel> videos, CancellationToken token)
    {
        foreach (var video in videos)
        {
            if (token.IsCancellationRequested)
                return;

            // Checked again because ForceUpdateVideosMetadata passes its list unfiltered.
            if (!video.IsVideo)
                continue;
            
            var videoWasChanged = false;
            var videoPath = video.GetImagePath();
            
            if (video.VideoDuration == TimeSpan.Zero)
            {
                // A value of -1 means the EXIF duration is unknown. Example: a stored Duration of
                // 12.5 sets VideoDuration to 12.5 seconds without marking the video as changed. A
                // value of -1 or missing EXIF data triggers a file probe instead.
                if (video.ImageAttributesModel?.ExivAttributes is { Duration: not -1f })
                {
                    video.VideoDuration = TimeSpan.FromSeconds(video.ImageAttributesModel.ExivAttributes.Duration);
                }
                else
                {
                    UpdateVideoDuration(video, videoPath);
                    videoWasChanged = true;
                }
            }

            // Size is probed only when both dimensions are zero, and the result is written to the
            // database image record.
            if (video.Width == 0 && video.Height == 0)
            {
                UpdateVideoSize(video, videoPath);
                videoWasChanged = true;
            }
            
            // Metadata is refilled only after a probe, and is skipped if cancellation arrived in
            // the meantime.
            if (videoWasChanged && !token.IsCancellationRequested)
            {
                _exivUpdateModel.FillVideoMetadata(video);
            }
        }
    }

    private void UpdateVideoSize(IDAMImageModel video, string videoPath)
    {
        var size = _videoHelper.GetVideoSize(videoPath);
        video.DBImage.Width = size.Width;
        video.DBImage.Height = size.Height;
    }

    private void UpdateVideoDuration(IDAMImageModel video, string videoPath)
    {
        var duration = _videoHelper.GetVideoDuration(videoPath);
        video.VideoDuration = duration;
        if (video.ImageAttributesModel?.ExivAttributes != null)
        {
            // Writes the probed duration back in seconds, so 1 min 30.25 s becomes 90.25.
            video.ImageAttributesModel.ExivAttributes.Duration = (float) duration.TotalSeconds;
        }
    }
}
