using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Luminar.DAM.Gallery.VIewModels;

namespace Luminar.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for PublishWebPage.xaml
    /// </summary>
    public partial class PublishWebPage : UserControl
    {
        public PublishWebPage()
        {
            // ImagesBorder and ImagesControl stay null until this call loads the markup.
            InitializeComponent();
        }

        /// <summary>
        /// A photo shown on the page loads its preview.
        /// </summary>
        private void OnImageLoaded(object sender, RoutedEventArgs e)
        {
            ((sender as FrameworkElement)?.DataContext as WebPagesImageViewModel)?.BroughtIntoView();
        }

        private void OnImageMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && sender is FrameworkElement element)
            {
                DragDrop.DoDragDrop(element, element.DataContext, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// The dragged photo takes the place of the photo it is dropped on.
        /// </summary>
        private void OnImageDrop(object sender, DragEventArgs e)
        {
            var dragged = e.Data.GetData(typeof(WebPagesImageViewModel));
            if (DataContext is PublishWebPageViewModel page && (sender as FrameworkElement)?.DataContext is WebPagesImageViewModel target)
            {
                int index = page.Images.IndexOf(target);
                page.DropCommand.Execute(Tuple.Create(dragged, page.Images.IndexOf(dragged as WebPagesImageViewModel) < index ? index + 1 : index));
            }
        }
    }
}
