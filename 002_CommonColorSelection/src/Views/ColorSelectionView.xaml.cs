/*
 * Code-behind that builds the color selection view model, lets the container fill its injected
 * properties, and sends left clicks on BrushGrid to the view model's point selection command.
 */
using Prism.Events;
using Unity;
using Common.Core.Interfaces.ImageView;
using Common.ColorSelection.ViewModels;
using Common.Infrastructure.ApplicationEnvironment;

namespace Common.ColorSelection.Views;

public partial class ColorSelectionView
{
    public ColorSelectionView(IImageView imageView, IEventAggregator eventAggregator)
    {
        InitializeComponent();
        LoadDataContext(imageView, eventAggregator);
        // The cast relies on DataContext still holding the view model set in LoadDataContext.
        BrushGrid.MouseLeftButtonDown += (sender, e) => ((ColorSelectionViewModel)DataContext).PointSelectedCommand.Execute(e);
    }

    private void LoadDataContext(IImageView imageView, IEventAggregator eventAggregator)
    {
        var viewModel = new ColorSelectionViewModel(imageView, eventAggregator);
        DataContext = IOContainer.WithDependencies(viewModel);
    }
}
