using System.Threading.Tasks;

namespace Common.Core.Interfaces
{
	/// <summary>
	///  For the page which must do things synchronously  after they are navigated to and asynchronously from.
	/// </summary>
	public interface INavigateAwareAsync
	{
		/// <summary>
		/// Called when page navigated to new one.
		/// </summary>
		/// <param name="document">Document which is puted on page.</param>
		void OnNavigateTo(IImageDocument document) => OnNavigateToAsync();

		/// <summary>
		/// The later form of OnNavigateTo, which takes no document; a page implements one of the two.
		/// </summary>
		Task OnNavigateToAsync() => Task.CompletedTask;

		/// <summary>
		/// Called when page navigated from.
		/// </summary>
		Task OnNavigateFromAsync();
	}
}
