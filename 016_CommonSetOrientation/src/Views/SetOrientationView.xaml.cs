/*
 * Hosts the orientation screen. After loading its markup, it builds a SetOrientationViewModel from
 * the supplied image view and a render manager taken from the application's Unity container, then
 * makes that view model its DataContext.
 */
using System.Windows;
using Common.Core.Interfaces;
using Common.GLImageView.Views;
using Common.Infrastructure;
using Common.SetOrientation.ViewModels;
using Common.UserControls.Controls;
using Unity;
using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;

namespace Common.SetOrientation.Views
{
    /// <summary>
    /// Interaction logic for SetOrientationView.xaml
    /// </summary>
    public partial class SetOrientationView
    {
        #region Costructors

        public SetOrientationView(Common.GLImageView.Views.GLImageView imageView)
        {
            InitializeComponent();
            LoadDataContext(imageView);
        }

        #endregion

        #region Methods

        private void LoadDataContext(Common.GLImageView.Views.GLImageView imageView)
        {
            // Resolved here rather than injected, so IRenderManager must be registered in the
            // container before this view is constructed.
            var renderManager = ApplicationEnvironment.IOContainer.Instance.Resolve<IRenderManager>();
            var dataContext = new SetOrientationViewModel(renderManager, imageView);
            DataContext = dataContext;
        }

        #endregion
    }
}
