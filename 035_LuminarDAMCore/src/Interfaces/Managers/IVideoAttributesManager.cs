using System.Collections.Generic;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces.Managers;

/// <summary>
/// Loads attributes for video items of the image model collection. Callers pass IDAMImageModel
/// instances that are videos, not a separate video type.
/// </summary>
public interface IVideoAttributesManager
{
    /// <summary>
    /// Set the time to load video attributes for the specified collection of video files
    /// </summary>
    void UpdateVideosMetadata(IEnumerable<IDAMImageModel> videos);

    /// <summary>
    /// Forces an update of video metadata for the provided videos, skipping the validity check and the loading thread.
    /// </summary>
    void ForceUpdateVideosMetadata(IEnumerable<IDAMImageModel> videos);
    
}
