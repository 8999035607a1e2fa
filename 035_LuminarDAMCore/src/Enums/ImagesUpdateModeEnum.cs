namespace Luminar.DAM.Core.Enums
{
    /// <summary>
    /// How the gallery takes a node's images: all of them anew, some added or removed, or new ones
    /// to show at the start or at the end.
    /// </summary>
    public enum ImagesUpdateModeEnum
    {
        UpdateAll,
        Add,
        Remove,
        Replace,
        ImagesRemoved,
        NewImagesAvailable,
        NewImagesAvailableInEnd,
        Snapshot
    }
}
