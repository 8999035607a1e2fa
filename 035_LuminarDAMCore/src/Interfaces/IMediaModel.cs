namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// A catalogue media item (an image or a video); a file names it and uses no member.
    /// </summary>
    public interface IMediaModel
    {
    }
}
