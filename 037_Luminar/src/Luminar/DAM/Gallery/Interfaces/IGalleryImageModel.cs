using System;
using System.Threading.Tasks;
using Common.Core.Images;
using Common.Core.Images.Base;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Gallery.Interfaces
{
	/// <summary>
	/// One picture item in the grid, wrapping its library model together with preview, selection
	/// and layout state.
	/// </summary>
	public interface IGalleryImageModel : IDisposable, IDAMImageModelBehavior
	{
		IDAMImageModel DamModel { get; }
		string FileName { get; }
		bool IsPathAccessible { get; }
		IPreviewImage PreviewImage { get; }
		bool IsSuperSelected { get; }
		bool IsUserAttributesEnabled { get; }

        bool IsMultiSelected { get; set; }

		/// <summary>
		/// Width divided by height, used to lay out the grid item.
		/// </summary>
		double AspectRatio { get; }
		string Guid { get; }

		/// <summary>
		/// Property which indicates should we start drag image from this element
		/// If there is an active image under the mouse
		/// or if currently element is selected.
		/// True if mouse is over element or it is selected.
		/// </summary>
		bool AllowDrag { get; }

		bool IsVisible { get; }

		/// <summary>
		/// Pairs with NotifyImageHided, for when the item enters or leaves the visible range of the
		/// grid.
		/// </summary>
		void NotifyImageVisible();
		void NotifyImageHided();
		
		bool CanNavigateToSingleImageView();
		void NavigateToSingleImageDevelopView();

		Task UpdateColorContextAsync();
		void SetSuperSelected(bool isSuperSelected);
		DateTime GetImageDateTime();
		/// <summary>
		/// Sets the listener that receives this image's change notifications.
		/// </summary>
		void SetBehavior(IGalleryImageModelBehavior galleryImageModelEventsListener);
	}
}
