/*
 * Publish panel view whose IView implementation returns its own DataContext and whose navigation
 * hooks do nothing.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using Common.Infrastructure.Interfaces;

namespace Luminar5.UI.Views.RightPanel
{
    /// <summary>
    /// Interaction logic for PublishView.xaml
    /// </summary>
    public partial class PublishView : UserControl, IView
    {
        public PublishView()
        {
            InitializeComponent();
        }

        #region Implementation of IView

        object IView.DataContext => DataContext;

        /// <summary>
        /// Completes at once; no work runs when the view is navigated to.
        /// </summary>
        Task IView.OnNavigateToAsync() => Task.CompletedTask;

        void IView.OnNavigateFrom()
        {
        }

        #endregion
    }
}
