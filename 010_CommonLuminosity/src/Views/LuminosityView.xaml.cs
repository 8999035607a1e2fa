/*
 * Code-behind that builds the view model with its container dependencies and forwards left clicks
 * on BrushGrid to the view model's PointSelectedCommand.
 */
using System.Windows.Controls;

using Common.Core.Interfaces.ImageView;
using Common.Infrastructure;
using Common.Luminosity.ViewModels;
using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;

namespace Common.Luminosity.Views
{
    /// <summary>
    /// Interaction logic for LuminosityView.xaml
    /// </summary>
    public partial class LuminosityView : UserControl
    {
        public LuminosityView(IImageView imageView)
        {
            InitializeComponent();
            LoadDataContext(imageView);
            // The cast assumes DataContext is still the LuminosityViewModel set by
            // LoadDataContext.
            BrushGrid.MouseLeftButtonDown += (sender, e) => ((LuminosityViewModel)DataContext).PointSelectedCommand.Execute(e);
        }

        #region Private methods

        /// <summary>
        /// The view model is constructed here, then the container fills its [Dependency]
        /// properties.
        /// </summary>
        private void LoadDataContext(IImageView imageView) => DataContext = ApplicationEnvironment.IOContainer.WithDependencies(new LuminosityViewModel(imageView));

        #endregion
    }
}
