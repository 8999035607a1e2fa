/*
 * Code-behind for a WPF Page; the constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Templates
{
  public partial class TemplateGroupDetailsPage : Page
  {
    public TemplateGroupDetailsPage()
    {
      InitializeComponent();
    }
  }
}
