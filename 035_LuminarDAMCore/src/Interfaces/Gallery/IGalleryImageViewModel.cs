/*
 * View model for one image tile, used both in the gallery grid and in the horizontal stripe. It
 * holds layout geometry and a preview control for each of the two places, plus Prism commands for
 * selection and navigation. It wraps an IGalleryImageModel and raises property change notices for
 * bindings. The behavior passed to SetBehavior is typed to receive this view model as the sender
 * of its selection notices.
 */
using Common.Infrastructure.Images;
using Common.Infrastructure.MenuItems;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace Luminar.DAM.Core.Interfaces.Gallery
{
    public interface IGalleryImageViewModel : INotifyPropertyChanged
    {
        event Action AccessibilityAltered;

        bool AllowDrag { get; }
        double ContainerSide { get; set; }
        System.TimeSpan Duration { get; }
        Rect GalleryBounds { get; set; }
        double HorizontalOffset { get; set; }
        Rect HorizontalStripeBounds { get; set; }
        double HorizontalStripePreviewHeight { get; set; }
        double HorizontalStripePreviewWidth { get; set; }
        ObservableCollection<ICommonMenuItem> ImageContextMenuItems { get; }
        int Index { get; set; }
        bool IsAccessible { get; set; }
        bool IsMultiSelected { set; get; }
        bool IsPreviewUpdateInProgress { get; set; }
        bool IsRaw { get; }
        bool IsSuperSelected { get; }
        bool IsUserAttributesEnabled { get; }
        bool IsVideo { get; }
        bool IsVisible { get; }
        IGalleryImageModel Model { get; }
        string Name { get; }
        /// <summary>
        /// NavigateToGallery and NavigateToImage are settable delegates, so whoever creates the
        /// tile decides what these navigations do.
        /// </summary>
        Action NavigateToGallery { get; set; }
        DelegateCommand NavigateToGenEraseCommand { get; }
        DelegateCommand NavigateToGenSwapCommand { get; }
        DelegateCommand NavigateToGenXpandCommand { get; }
        Action NavigateToImage { get; set; }
        DelegateCommand NavigateToSingleImageViewCommand { get; }
        IImageControl Preview { get; }
        double PreviewHeight { get; set; }
        double PreviewWidth { get; set; }
        DelegateCommand SetCurrentImageCommand { get; }
        DelegateCommand SetMultiselectCommand { get; }
        DelegateCommand SetMultiselectRangeCommand { get; }
        DelegateCommand SetMultiselectRightButtonCommand { get; }
        DelegateCommand SetSuperSelectCommand { get; }
        IImageControl StripePreview { get; }
        string ToolTipText { get; set; }
        double VerticalOffset { get; set; }

        /// <summary>
        /// AppearInVisibleRange and DisappearFromVisibleRange form one enter/leave pair, and
        /// BroughtIntoView and BroughtOutOfView form another.
        /// </summary>
        void AppearInVisibleRange();

        void BroughtIntoView();

        void BroughtOutOfView();

        void DisappearFromVisibleRange();

        /// <summary>
        /// Both the parameterless Dispose and Dispose(bool) are public, following the shape of the
        /// .NET dispose pattern.
        /// </summary>
        void Dispose();

        void Dispose(bool disposing);

        /// <summary>
        /// Compares against an image model GUID string, so a caller can match a tile to a model by
        /// its GUID alone.
        /// </summary>
        bool GuidEquals(string imageModelGuid);

        void OnNavigateToGallery();

        void SetBehavior(IGalleryImageViewModelBehavior<IGalleryImageViewModel> behavior);

        void SetIsMultiSelected(bool isMultiSelected);

        void SetSuperSelected(bool state);

        Task UpdateColorContextAsync();
    }
}
