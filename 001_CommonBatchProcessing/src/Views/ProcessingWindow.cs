using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Common.BatchProcessing.Views
{
    /// <summary>
    /// The batch dialog: its DataContext, a BatchWindowViewModel, gives the title and the page
    /// shown.
    /// </summary>
    public class ProcessingWindow : Window
    {
        public ProcessingWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SetBinding(TitleProperty, new Binding("Title"));

            var page = new ContentControl();
            page.SetBinding(ContentControl.ContentProperty, new Binding("CurrentViewModel"));
            page.SetBinding(WidthProperty, new Binding("CurrentViewModel.Width"));
            page.SetBinding(HeightProperty, new Binding("CurrentViewModel.Height"));
            Content = page;
        }
    }
}
