namespace Common.Core.Interfaces
{
    /// <summary>
    /// The mask commands on the current tool's mask.
    /// </summary>
    public interface IMaskManager
    {
        void ClearMask();

        void InvertMask();

        void FillMask();

        void SetShowMask(bool isShow);

        bool CanExecuteMaskActions();
    }
}
