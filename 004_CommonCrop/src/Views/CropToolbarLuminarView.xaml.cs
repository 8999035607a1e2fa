/*
 * Owns a CropToolbarViewModel, created with the view and set as its data context, and turns
 * control events into that view model's commands.
 */
using Common.Crop.ViewModels;
using Common.Infrastructure.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Common.Crop.Views
{
    /// <summary>
    /// The crop toolbar, with its own view model. A mode picked in the list, a size typed in and
    /// the angle dragged on the slider reach the view model's commands from here.
    /// </summary>
    public partial class CropToolbarLuminarView : UserControl
    {
        private readonly CropToolbarViewModel _viewModel = new CropToolbarViewModel();

        public CropToolbarLuminarView()
        {
            InitializeComponent();
            DataContext = _viewModel;
        }

        private void OnCropModeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Casting to nullable CropModeEnum means a cleared selection passes null instead of
            // throwing.
            _viewModel.CropModeCommand.Execute((CropModeEnum?)((ComboBox)sender).SelectedItem);
        }

        private void OnCropWidthLostFocus(object sender, RoutedEventArgs e)
        {
            // This runs only on focus loss and passes no argument, so the command reads the width
            // from the view model.
            _viewModel.CropWidthUpdatedCommand.Execute();
        }

        private void OnCropHeightLostFocus(object sender, RoutedEventArgs e)
        {
            _viewModel.CropHeightUpdatedCommand.Execute();
        }

        private void OnAngleValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _viewModel?.AngleUpdatedCommand.Execute();
        }

        private void OnAngleDragStarted(object sender, DragStartedEventArgs e)
        {
            SetAngleChanging(true);
        }

        private void OnAngleDragCompleted(object sender, DragCompletedEventArgs e)
        {
            SetAngleChanging(false);
        }

        private void SetAngleChanging(bool isChanging)
        {
            // The flag is set before the commands run, so AngleChangingCommand sees the new drag
            // state.
            _viewModel.IsAngleChanging = isChanging;
            _viewModel.AngleChangingCommand.Execute();
            _viewModel.AngleManipulationCommand.Execute(isChanging);
        }
    }
}
