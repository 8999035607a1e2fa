/*
 * Code-behind for a panorama tool whose FilterWrapButton grows to preview a single dropped video
 * and shrinks when all items are removed. On Loaded it subscribes to the nested stitching view
 * model's ItemsRemoved and to the tool view model's ItemsDropped. A direct drop on a Border can
 * also trigger the growth. Both animations start from the button's current ActualHeight. When an
 * animation ends, Height is reset to NaN (auto), so content sizes the button again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Luminar.DAM.Core.Models;
using Luminar.DAM.Library.Extensions;

using Luminar5.UI.ViewModels.RightPanel.Library.Panorama;
using Common.UI.Controls;
using Math = System.Math;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama;

/// <summary>
/// Interaction logic for PanoramaTool.xaml
/// </summary>
public partial class PanoramaTool
{
    #region CONSTANTS

    /// <summary>
    /// The preview height is the video's height/width times 252, plus 90 for the other controls,
    /// capped at 396. A 1920x1080 video gives 141.75 + 90 = 231.75; a 1080x1920 video gives 448 +
    /// 90 = 538, which is capped to 396.
    /// </summary>
    private const double _extensionWidth = 252;
    private const double _extensionHeight = 168;
    private const double _maxUiVideoHeight = 396;
    private const double _otherControlsHeight = 90;

    private const int _animationDurationMsec = 250; // milliseconds

    #endregion CONSTANTS

    public PanoramaTool()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is PanoramaStitchingToolViewModel ctx)
        {
            ctx.PanoramaStitchingViewModel.ItemsRemoved += OnAllImagesRemoved;
            ctx.ItemsDropped += OnItemsDropped;
        }
    }

    private void OnDragEnter(object sender, DragEventArgs e)
    {
        // Only a Border with AllowDrop set changes visual state; other senders are ignored.
        if (sender is Border border && border.AllowDrop)
        {
            VisualStateManager.GoToElementState(border, nameof(Common.Controls.Extensions.DefaultState.DragOver), true);
        }
    }

    private void OnDragLeave(object sender, DragEventArgs e)
    {
        if (sender is Border border && border.AllowDrop)
        {
            VisualStateManager.GoToElementState(border, nameof(Common.Controls.Extensions.DefaultState.Normal), true);
        }
    }

    private void OnDrop(object sender, DragEventArgs e)
    {
        if (sender is Border border && border.AllowDrop)
        {
            VisualStateManager.GoToElementState(border, nameof(Common.Controls.Extensions.DefaultState.Normal), true);
        }
        // Only the animation happens here; the dropped list is not passed on.
        if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel> imageModels)
        {
            List<IDAMImageModel> damImageModels = imageModels.ToList();
            if (damImageModels.Count == 1 && damImageModels.First().IsVideo)
            {
                IDAMImageModel image = damImageModels.First();
                AnimateVideoAdding(image);
            }
        }
    }

    private void OnItemsDropped(List<IDAMImageModel> damImageModels)
    {
        // Multi-item drops and single photos leave the height unchanged.
        if (damImageModels.Count == 1 && damImageModels.First().IsVideo)
        {
            IDAMImageModel image = damImageModels.First();
            AnimateVideoAdding(image);
        }
    }

    private void OnAllImagesRemoved()
    {
        AnimateVideoRemoving();
    }

    private void AnimateVideoRemoving()
    {
        // Shrinks to 168, the height used without a video.
        DoubleAnimation heightAnimation = new(FilterWrapButton.ActualHeight, _extensionHeight,
            new Duration(TimeSpan.FromMilliseconds(_animationDurationMsec)));
        heightAnimation.Completed += (_, _) =>
        {
            FilterWrapButton.BeginAnimation(HeightProperty, null);
            // After the animation is released, NaN returns the button to automatic sizing, so the
            // animated end height is not kept.
            FilterWrapButton.Height = double.NaN;
        };
        FilterWrapButton?.BeginAnimation(HeightProperty, heightAnimation);
    }

    /// <summary>
    /// No IsVideo check is made here, so callers must pass only videos. Zero sizes return early to
    /// avoid dividing by zero.
    /// </summary>
    private void AnimateVideoAdding(IDAMImageModel video)
    {
        double imageWidth = video.DBImage.Width;
        double imageHeight = video.DBImage.Height;

        if (imageWidth == 0 || imageHeight == 0)
        {
            return;
        }

        double desiredHeight = imageHeight * 1.0 / imageWidth * _extensionWidth + _otherControlsHeight;

        if (desiredHeight > _maxUiVideoHeight)
        {
            desiredHeight = _maxUiVideoHeight;
        }

        // The animation runs from whatever height the button has now, so a running or finished
        // animation is continued smoothly.
        DoubleAnimation heightAnimation = new(FilterWrapButton.ActualHeight, desiredHeight,
            TimeSpan.FromMilliseconds(_animationDurationMsec));
        heightAnimation.Completed += (_, _) =>
        {
            FilterWrapButton.BeginAnimation(HeightProperty, null);
            FilterWrapButton.Height = double.NaN;
        };

        FilterWrapButton?.BeginAnimation(HeightProperty, heightAnimation);
    }
}
