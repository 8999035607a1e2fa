/*
 * Code-behind for the top toolbar, whose constructor loads the toolbar's XAML-defined layout and
 * bindings through InitializeComponent.
 */
using SD = System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media;
using WD = System.Windows.Media;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.Views;
using Luminar5.UI.Command;
using Luminar.UI.Shortcuts;
using Luminar5.UI.ViewModels;
using Luminar.UI.ViewModels;
using SysPath = System.IO.Path;

namespace Luminar5.UI.Views.TopToolBar
{
    /// <summary>
    /// Логика взаимодействия для TopToolbarView.xaml
    /// </summary>
    public partial class TopToolbarView
    {
        public TopToolbarView()
        {
            InitializeComponent();
        }
    }
}
