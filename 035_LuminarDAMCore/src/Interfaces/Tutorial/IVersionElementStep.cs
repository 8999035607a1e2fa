namespace Luminar.DAM.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Represents step for navigate of tutorial for version
    /// </summary>
    public interface IVersionElementStep
    {
        /// <summary>
        /// Navigate to needed function view
        /// </summary>
        void NavigateTo();
        /// <summary>
        /// Navigate from needed function view
        /// </summary>
        void NavigateFrom();
    }
}
