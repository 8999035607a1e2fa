namespace Common.Core.Interfaces
{
    /// <summary>
    //  For the page which must do something after they are navigated to or from.
    /// </summary>
    public interface INavigateAware
    {
        /// <summary>
        /// Called when page navigated to new one.
        /// </summary>
        /// <param name="document">Document which is puted on page.</param>
		void OnNavigateTo(IImageDocument document);

        /// <summary>
        /// Called when page navigated from.
        /// </summary>
        void OnNavigateFrom();
    }
}
