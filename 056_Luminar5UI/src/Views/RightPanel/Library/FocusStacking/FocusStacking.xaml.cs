/*
 * Drop target for focus stacking that accepts dragged library images and hands them to the
 * FocusStackingViewModel. Drag enter and drag over switch the receiver to its DragOver visual
 * state when the data holds at least one non-video image, and refuse the drop otherwise. Leave and
 * drop return the receiver to Normal. During a drag HostContainer stops hit testing, and leave or
 * drop turn it back on. A failed add publishes DropError and shows the returned message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Events.UIEvents;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.ViewModels;
using Luminar5.UI.ViewModels.RightPanel.Library;

namespace Luminar5.UI.Views.RightPanel.Library.FocusStacking
{
    /// <summary>
    /// Interaction logic for FocusStacking.xaml
    /// </summary>
    public partial class FocusStacking : UserControl
    {
        public FocusStacking()
        {
            InitializeComponent();
        }

        private void ItemsReceiver_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.VisualStateManager.GoToElementState(sender as FrameworkElement, "Normal", true);
        }

        private bool CanDrag(DragEventArgs e)
        {
            if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel> images)
            {
                // True when at least one image is not a video; two videos and one photo pass,
                // while an empty sequence or only videos fail.
                return images.FirstOrDefault(x => !x.IsVideo) != null;
            }
            return false;
        }

        private void ItemsReceiver_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            if (CanDrag(e))
            {
                System.Windows.VisualStateManager.GoToElementState(sender as FrameworkElement, "DragOver", true);
            }
            else
            {
                // Effects set to None and marked handled refuse this payload, so the cursor shows
                // no drop.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            
            // Runs whether or not the drag is accepted, so content under the receiver takes no hit
            // tests during any drag.
            HostContainer.IsHitTestVisible = false;
        }

        private void ItemsReceiver_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (CanDrag(e))
            {
                System.Windows.VisualStateManager.GoToElementState(sender as FrameworkElement, "DragOver", true);
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }

            HostContainer.IsHitTestVisible = false;
        }

        private void ItemsReceiver_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            System.Windows.VisualStateManager.GoToElementState(sender as FrameworkElement, "Normal", true);
            HostContainer.IsHitTestVisible = true;
        }

        private void ItemsReceiver_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (sender is FrameworkElement fe)
            {
                System.Windows.VisualStateManager.GoToElementState(fe, "Normal", true);

                if (fe.DataContext is FocusStackingViewModel vm && CanDrag(e))
                {
                    if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel>)
                    {
                        // AddItems takes no arguments; a null or empty result means success, and
                        // any other text is the error message shown.
                        string result = vm.AddItems();
                        if (!string.IsNullOrEmpty(result))
                        {
                            EventContainer.EventInstance.EventAggregator.GetEvent<DropError>().Publish();
                            vm.ShowError(result);
                        }
                    }
                    // Only an accepted drop onto a FocusStackingViewModel context is marked
                    // handled.
                    e.Handled = true;
                }
            }

            // Runs for every drop, matching the reset in DragLeave, since hit testing was turned
            // off on enter.
            HostContainer.IsHitTestVisible = true;
        }

        private void MergeClick(object sender, RoutedEventArgs e)
        {
            ItemsHost.Disable();
        }
    }
}
