namespace Common.Infrastructure.Interfaces.ViewModels
{
    /// <summary>
    /// The image's compare settings: whether the split compare is on.
    /// </summary>
    public interface ICompareSettingsViewModel
    {
        bool IsSplitCompare { get; }
    }
}
