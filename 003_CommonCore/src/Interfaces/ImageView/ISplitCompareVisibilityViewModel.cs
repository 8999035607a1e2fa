namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// The compare visibility of an image view that splits the edited image and the original.
    /// </summary>
    public interface ISplitCompareVisibilityViewModel : ICompareVisibilityViewModel
    {
    }
}
