using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Luminar5.UI.ViewModels.RightPanel.Library.Generative;

namespace Luminar5.UI.Views.Extensions.GenErase
{
    /// <summary>
    /// The image view of the generative tools (erase, swap, expand): one view class, each tool's
    /// view model as its DataContext, which the navigation tells when it is shown and left. The
    /// image area hands its size and the mouse to the tool's image view model, whose brush paints
    /// the area to generate.
    /// </summary>
    public partial class GenerativeEraseView : UserControl
    {
        public GenerativeEraseView(INotifyPropertyChanged viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            ImageArea.SizeChanged += OnImageAreaSizeChanged;
            ImageArea.MouseLeftButtonDown += (sender, e) => ZoomImage?.MouseLeftButtonDownCommand.Execute(e);
            ImageArea.MouseLeftButtonUp += (sender, e) => ZoomImage?.MouseLeftButtonUpCommand.Execute(e);
            ImageArea.MouseMove += (sender, e) => ZoomImage?.MouseMoveCommand.Execute(e);
            ImageArea.MouseEnter += (sender, e) => ZoomImage?.MouseEnterCommand.Execute(e);
            ImageArea.MouseLeave += (sender, e) => ZoomImage?.MouseLeaveCommand.Execute(e);
            ImageArea.MouseWheel += (sender, e) => ZoomImage?.MouseWheelCommand.Execute(e);
        }

        private GenerativeZoomImageViewModel ZoomImage => (DataContext as GenerativeBaseViewModel)?.ImageViewModel?.ZoomImageViewModel;

        private void OnImageAreaSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is not GenerativeBaseViewModel viewModel || ZoomImage is not { } zoomImage)
            {
                return;
            }

            viewModel.AvailableWidth = zoomImage.AvailableWidth = e.NewSize.Width;
            viewModel.AvailableHeight = zoomImage.AvailableHeight = e.NewSize.Height;
            zoomImage.ParentGridSizeChangedCommand.Execute();
        }
    }
}
