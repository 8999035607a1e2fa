/*
 * Transform view that, while it is being constructed, takes its TransformViewModel from the
 * application's Unity container and uses it as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure;
using Common.Transform.Models;
using Common.Transform.ViewModels;
using Unity;
using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;

namespace Common.Transform.Views
{
  /// <summary>
  /// Логика взаимодействия для TransformView.xaml
  /// </summary>
  public partial class TransformView : UserControl
  {
    public TransformView()
    {
      InitializeComponent();
      LoadDataContext();
    }

    private void LoadDataContext()
    {     

      // Resolved after InitializeComponent, so XAML bindings are already in place and pick up this
      // view model once DataContext is set.
      var viewModel = ApplicationEnvironment.IOContainer.Instance.Resolve<TransformViewModel>();
      DataContext = viewModel;

     
    }

    private void LastControl_OnLoaded(object sender, RoutedEventArgs e)
    {
    }   
  }
}
