/*
 * Code-behind for the photo restoration panel's drop target. It lets library images be dragged
 * onto an items receiver, highlights the receiver with the "DragOver" visual state while a
 * suitable drag is over it, and hands a drop to the PhotoRestorationViewModel held in the
 * receiver's DataContext. From drag enter until the drag leaves or is dropped, HostContainer is
 * taken out of hit testing. A click handler disables ItemsHost.
 */
using Common.Infrastructure.Logics;
using Luminar5.UI.ViewModels.RightPanel.Instruments;
using Luminar5.UI.ViewModels.RightPanel.Library;
using Luminar5.UI.ViewModels.RightPanel.Extension;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Utils;
using System.Windows.Media.Animation;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.ViewModels.Tools;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Messanging;
using Luminar.DAM.Library.ViewModels;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Threading;
using UIElement = System.Windows.UIElement;
using Application = System.Windows.Application;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.ViewModels;

namespace Luminar5.UI.Views.RightPanel.Library.PhotoRestoration
{
    /// <summary>
    /// Interaction logic for PhotoRestoration.xaml
    /// </summary>
    public partial class PhotoRestoration 
    {    
        public PhotoRestoration()
        {
            InitializeComponent();
        }

        private void ItemsReceiver_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the receiver in its unhighlighted state as soon as it loads, so it starts out
            // in a known visual state.
            VisualStateManager.GoToElementState(sender as FrameworkElement, "Normal", true);
        }

        /// <summary>
        /// Accepts only drag data of type IEnumerable&lt;IDAMImageModel&gt; with at least one
        /// non-video item. For example, two videos plus one photo is accepted, two videos alone are
        /// refused, and an empty sequence is refused.
        /// </summary>
        private bool CanDrag(DragEventArgs e)
        {
            if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel> files)
            {
                var f = files.FirstOrDefault(x => !x.IsVideo);
                return f != null;
            }

            return false;
        }

        private void ItemsReceiver_DragEnter(object sender, DragEventArgs e)
        {
            if (CanDrag(e))
            {
                VisualStateManager.GoToElementState(sender as FrameworkElement, "DragOver", true);
            }
            else
            {
                // Effects None with Handled set makes the drag show as not allowed, and stops the
                // event from routing further.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            // Set on every enter, whether or not the drag is accepted; DragLeave and Drop restore
            // it.
            HostContainer.IsHitTestVisible = false;
        }

        private void ItemsReceiver_DragOver(object sender, DragEventArgs e)
        {
            if(CanDrag(e))
            {
                VisualStateManager.GoToElementState(sender as FrameworkElement, "DragOver", true);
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
            VisualStateManager.GoToElementState(sender as FrameworkElement, "Normal", true);
            HostContainer.IsHitTestVisible = true;
        }

        /// <summary>
        /// The highlight is reset before any check, so it clears even when the drop is refused or
        /// the DataContext is not a PhotoRestorationViewModel.
        /// </summary>
        private void ItemsReceiver_Drop(object sender, DragEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            VisualStateManager.GoToElementState(frameworkElement, "Normal", true);
            // Nothing is added unless the receiver's DataContext is the restoration view model.
            if (frameworkElement?.DataContext is PhotoRestorationViewModel vm)
            {
                if (CanDrag(e))
                {
                    if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel>)
                    {
                        // AddItems takes no argument, so the view model gets the items by its own
                        // means. A null or empty return means success, and any other string is an
                        // error message.
                        var error = vm.AddItems();
                        if (!string.IsNullOrEmpty(error))
                        {
                            // A failed add raises the shared DropError event and then shows the
                            // message through the view model.
                            EventContainer.EventInstance.EventAggregator.GetEvent<DropError>().Publish();
                            vm.ShowError(error);
                        }
                    }

                    // Marked handled only when the drag was acceptable, even if AddItems reported
                    // an error.
                    e.Handled = true;
                }
            }
            HostContainer.IsHitTestVisible = true;
        }


        private void UpscaleClick(object sender, RoutedEventArgs e)
        {
            ItemsHost.Disable();
        }
    }


}
