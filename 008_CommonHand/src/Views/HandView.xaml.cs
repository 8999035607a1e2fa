/*
 * Gives the view a HandViewModel as its DataContext. The model is either passed in ready-made or,
 * when only a GLImageView is given, built from layers and render managers resolved from the Unity
 * container.
 */
using Common.GLImageView.Views;
using Common.Hand.ViewModels;
using System.Windows.Controls;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Unity;


namespace Common.Hand.Views
{
    /// <summary>
    /// Interaction logic for HandView.xaml
    /// </summary>
    public partial class HandView : UserControl
  {
      public HandView(Common.GLImageView.Views.GLImageView imageView)
      {
        InitializeComponent();
        LoadDataContext(imageView);
      }

      public HandView(HandViewModel handViewModel)
      {
        InitializeComponent();
        LoadDataContext(handViewModel);
      }

      public void LoadDataContext(HandViewModel handViewModel)
        {
            DataContext = handViewModel;
        }

    public void LoadDataContext(Common.GLImageView.Views.GLImageView imageView)
        {
            // Both managers are resolved when this runs. Calling this overload again replaces the
            // DataContext with a new view model over the same image view.
            var layerManager = IOContainer.Instance.Resolve<ILayersManager>();
            var renderManager = IOContainer.Instance.Resolve<IRenderManager>();
            DataContext = new HandViewModel(renderManager,layerManager, imageView);
        }
  }
}
