/*
 * Fetches a named application resource as a FrameworkElement, running FindResource inside the
 * injected UI dispatcher's Invoke. A missing key makes FindResource throw, and a resource that is
 * not an element fails the cast.
 */
using System.Windows;
using Common.Infrastructure.ApplicationEnvironment;
using Unity;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering
{
	public class ImageResourcesProvider : IImageResourcesProvider
	{
		private readonly IDispatcher _uiDispatcher;

		[InjectionConstructor]
		public ImageResourcesProvider(IDispatcher uiDispatcher)
		{
			_uiDispatcher = uiDispatcher;
		}

		public FrameworkElement GetResourceByKey(string imageKey)
		{
			return _uiDispatcher.Invoke(() => (FrameworkElement) Application.Current.FindResource(imageKey));
		}
	}
}
