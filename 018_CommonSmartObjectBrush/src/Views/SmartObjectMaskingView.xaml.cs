/*
 * Code-behind that builds the masking view model itself and wires grid mouse events to its
 * commands. A left click selects a point, moving the mouse previews, and leaving the grid cancels
 * the preview.
 */
using System.Windows.Controls;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.SmartObjectBrush.ViewModels;
using Unity;

namespace Common.SmartObjectBrush.Views;

public partial class SmartObjectMaskingView : UserControl
{
    public SmartObjectMaskingView(IImageView imageView)
    {
        InitializeComponent();
        LoadDataContext(imageView);
        // The cast relies on LoadDataContext having just set a SmartObjectMaskingViewModel.
        var viewModel = (SmartObjectMaskingViewModel)DataContext;
        BrushGrid.MouseLeftButtonDown += (sender, e) => Run(viewModel.PointSelectedCommand, e);
        BrushGrid.MouseMove += (sender, e) => Run(viewModel.PreviewCommand, e);
        // Cancel runs with no can-execute check, so leaving the grid clears the preview even while
        // Space is held.
        BrushGrid.MouseLeave += (sender, e) => viewModel.CancelPreviewCommand.Execute();
    }

    /// <summary>
    /// Not while the command refuses (Space held).
    /// </summary>
    private static void Run<T>(Prism.Commands.DelegateCommand<T> command, T args)
    {
        if (command.CanExecute(args))
        {
            command.Execute(args);
        }
    }

    private void LoadDataContext(IImageView imageView)
    {
        // Dependencies come from the IoC container, while the image view comes from this view's
        // constructor argument.
        var renderManager = IOContainer.Instance.Resolve<Core.Interfaces.IRenderManager>();
        var settingsViewModel = IOContainer.Instance.Resolve<SmartObjectMaskingSettingsViewModel>();
        DataContext = new SmartObjectMaskingViewModel(renderManager, imageView, settingsViewModel);
    }
}
