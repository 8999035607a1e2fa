using System.Windows.Controls;
using Common.Infrastructure.Interfaces;

namespace Luminar5.UI.Views.RightPanel.Library;

public partial class LibraryView : UserControl, IView
{
      /// <summary>
      /// Explicit implementation exposes the WPF DataContext through IView.
      /// </summary>
      object IView.DataContext => DataContext;

    public LibraryView()
    {
        InitializeComponent();
    }
}
