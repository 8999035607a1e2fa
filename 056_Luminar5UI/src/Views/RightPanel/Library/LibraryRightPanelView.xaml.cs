/*
 * Code-behind whose constructor only loads the XAML markup; the view has no other state or logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common.Styles.Controls;
using Microsoft.Xaml.Behaviors;

namespace Luminar5.UI.Views.RightPanel.Library;

public partial class LibraryRightPanelView
{
       public LibraryRightPanelView()
    {
        InitializeComponent();
    }
}
