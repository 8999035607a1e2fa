/*
 * Handles drag-and-drop of DAM image models onto the panorama panel, and resizes GridContainer so
 * it can show a single video. When the receiver loads, it subscribes to item events from the view
 * model and from PanoramaItemsHost. Those events, and a successful drop, drive two height
 * animations. A lone video grows the grid to match its aspect ratio at the panel width, up to a
 * cap. Any other addition, clearing the items, or removing a video collapses the grid back to the
 * base height. HostContainer stops hit testing while a drag is over the receiver; leaving or
 * dropping turns it back on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Common.Controls.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Events.UIEvents;

using Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Extensions.Interfaces;
using LuminarAI.Core.Base.Library;

using Math = System.Math;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama;

/// <summary>
/// Interaction logic for Panorama.xaml
/// </summary>
public partial class Panorama
{
    #region CONSTANTS

    /// <summary>
    /// Sizes for the video preview: the width the video is scaled to, the collapsed grid height,
    /// and the height cap. For example, a 1920x1080 video gives 1080/1920*252 = 141.75, while a
    /// 1080x1920 video gives 448, which is capped to 306.
    /// </summary>
    private const double _extensionWidth = 252;
    private const double _extensionHeight = 78;
    private const double _maxUiVideoHeight = 306;
    private const int _animationDurationMsec = 250; // milliseconds

    #endregion CONSTANTS

    #region CONSTRUCTORS

    public Panorama()
    {
        InitializeComponent();
    }

    #endregion CONSTRUCTORS

    #region EVENT HANDLERS

    private void ItemsReceiver_Loaded(object sender, RoutedEventArgs e)
    {
        // Every load starts the receiver in the Normal visual state, whatever state a previous
        // drag left it in.
        VisualStateManager.GoToElementState(sender as FrameworkElement, nameof(DefaultState.Normal), true);

        if (DataContext is PanoramaStitchingViewModel ctx)
        {
            ctx.ItemsRemoved += OnAllImagesRemoved;
        }

        PanoramaItemsHost.ItemsRemoved += OnAllImagesRemoved;
        PanoramaItemsHost.ItemRemoved += OnItemRemoved;
        PanoramaItemsHost.ItemsAdded += OnItemsAdded;
    }

    #endregion EVENT HANDLERS

    #region DRAG-N-DROP

    /// <summary>
    /// Accepts a payload that holds at least one non-video, or exactly one item that is a video.
    /// Two videos and no photo are rejected, and so is an empty list, since FirstOrDefault yields
    /// null and Count is 0.
    /// </summary>
    private bool CanDrag(DragEventArgs e)
    {
        if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel> imageModels)
        {
            IDAMImageModel? photo = imageModels.FirstOrDefault(x => !x.IsVideo);
            if (photo != null)
            {
                return true;
            }
            if (imageModels.Count() == 1)
            {
                return imageModels.Any(x => x.IsVideo);
            }
        }
        return false;
    }

    private void ItemsReceiver_DragEnter(object sender, DragEventArgs e)
    {
        if (CanDrag(e))
        {
            VisualStateManager.GoToElementState(sender as FrameworkElement, nameof(Common.Controls.Extensions.DefaultState.DragOver), true);
        }
        else
        {
            // A rejected payload shows the no-drop cursor, and marking it handled stops further
            // routing of the event.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        // While the drag is over the receiver, HostContainer and its content take no part in hit
        // testing; DragLeave and Drop turn it back on.
        HostContainer.IsHitTestVisible = false;
    }

    private void ItemsReceiver_DragOver(object sender, DragEventArgs e)
    {
        // DragOver fires repeatedly as the pointer moves, so the check and the effects are applied
        // again on every call.
        if (CanDrag(e))
        {
            VisualStateManager.GoToElementState(sender as FrameworkElement, nameof(Common.Controls.Extensions.DefaultState.DragOver), true);
        }
        else
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        HostContainer.IsHitTestVisible = false;
    }

    private void ItemsReceiver_DragLeave(object sender, DragEventArgs e)
    {
        VisualStateManager.GoToElementState(sender as FrameworkElement, nameof(DefaultState.Normal), true);
        HostContainer.IsHitTestVisible = true;
    }

    private void ItemsReceiver_Drop(object sender, DragEventArgs e)
    {
        (sender as FrameworkElement)?.VSMGoToState(nameof(DefaultState.Normal));
        // The dropped list is only type-checked here. AddItems takes no argument and returns an
        // error text, where null or empty means success.
        if (sender is FrameworkElement fe && fe.DataContext is PanoramaStitchingViewModel viewModel &&
            CanDrag(e) &&
            e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel> imageModels)
        {
            string err = viewModel.AddItems();
            if (!string.IsNullOrEmpty(err))
            {
                // On failure, a DropError event is published to other listeners before the message
                // is shown.
                EventContainer.EventInstance.EventAggregator.GetEvent<DropError>().Publish();
                viewModel.ShowError(err);
            }
            else if (viewModel.Items?.Count == 1)
            {
                // When exactly one item is in the view model after adding, its model is passed on;
                // AnimateVideoAdding ignores it unless it is a video.
                IDAMImageModel video = viewModel.Items.First().ImageModel;
                AnimateVideoAdding(video);
            }
        }
        // Runs on every path, including drops that were ignored, so hit testing never stays off
        // after a drop.
        HostContainer.IsHitTestVisible = true;

        e.Handled = true;
    }

    private void OnItemsAdded(List<IDAMImageModel> imageModels)
    {
        // Any addition other than a single video collapses the grid, including a photo added to an
        // existing video.
        if (imageModels.Count == 1 && imageModels.First().IsVideo)
        {
            AnimateVideoAdding(imageModels.First());
        }
        else
        {
            AnimateVideoRemoving();
        }
    }

    private void OnAllImagesRemoved()
    {
        AnimateVideoRemoving();
    }

    private void OnItemRemoved(bool isVideo)
    {
        // Removing a photo leaves the height as it is.
        if (isVideo)
        {
            AnimateVideoRemoving();
        }
    }

    private void MergeClick(object sender, RoutedEventArgs e)
    {
    }

    private void AnimateVideoRemoving()
    {
        DoubleAnimation heightAnimation = new(GridContainer.ActualHeight, _extensionHeight,
            new Duration(System.TimeSpan.FromMilliseconds(_animationDurationMsec)));
        heightAnimation.Completed += (_, _) =>
        {
            // Clearing the animation frees Height from it, and setting the local value keeps the
            // grid at the end height instead of reverting to the earlier one.
            GridContainer.BeginAnimation(HeightProperty, null);
            GridContainer.Height = _extensionHeight;
        };
        GridContainer.BeginAnimation(HeightProperty, heightAnimation);
    }

    private void AnimateVideoAdding(IDAMImageModel imageModel)
    {
        if (imageModel.IsVideo)
        {
            double imageWidth = imageModel.DBImage.Width;
            double imageHeight = imageModel.DBImage.Height;

            // The zero check avoids dividing by zero when the stored size is unknown.
            if (imageWidth == 0 || imageHeight == 0)
            {
                return;
            }

            double desiredHeight = imageHeight * 1.0 / imageWidth * _extensionWidth;

            if (desiredHeight > _maxUiVideoHeight)
            {
                desiredHeight = _maxUiVideoHeight;
            }

            // Compares the local Height, not ActualHeight, so an equal size skips the animation.
            if (Math.Abs(GridContainer.Height - desiredHeight) < 0.01)
            {
                return;
            }

            // Always starts from the collapsed height, not from the current one.
            DoubleAnimation heightAnimation = new(_extensionHeight, desiredHeight,
                new Duration(System.TimeSpan.FromMilliseconds(_animationDurationMsec)));
            heightAnimation.Completed += (_, _) =>
            {
                GridContainer.BeginAnimation(HeightProperty, null);
                GridContainer.Height = desiredHeight;
            };
            GridContainer.BeginAnimation(HeightProperty, heightAnimation);
        }
    }

    #endregion DRAG-N-DROP
}
