/*
 * Transform toolbar user control that adds one bindable BlurContainer property, which holds a
 * UIElement and defaults to null.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Transform.ViewModels;

namespace Common.Transform.Views
{
  /// <summary>
  /// Логика взаимодействия для TransformToolbarSydalinView.xaml
  /// </summary>
  public partial class TransformToolbarSydalinView : UserControl
  {
    /// <summary>
    /// Registered under the name "BlurContainer" so XAML bindings and styles can set it; the CLR
    /// property below only wraps GetValue and SetValue.
    /// </summary>
    public static readonly DependencyProperty BlurContainerProperty = DependencyProperty.Register("BlurContainer", typeof(UIElement), typeof(TransformToolbarSydalinView), new UIPropertyMetadata(null));

    public TransformToolbarSydalinView()
    {
      InitializeComponent();
    }

    public UIElement BlurContainer
    {
      get { return (UIElement)GetValue(BlurContainerProperty); }
      set { SetValue(BlurContainerProperty, value); }
    }
  }
}
