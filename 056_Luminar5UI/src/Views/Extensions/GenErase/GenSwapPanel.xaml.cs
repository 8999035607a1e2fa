/*
 * Code-behind for a panel whose constructor only loads its XAML-defined layout through
 * InitializeComponent; the class adds no fields, properties or handlers of its own.
 */
using Luminar.UI.Helpers;
using Luminar5.UI.Commands;
using Luminar5.UI.Contracts.ViewModels;
using Luminar5.UI.Resources;
using Luminar5.UI.ViewModels;
using Luminar5.UI.ViewModels.Extensions;
using System.Net.Http;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Luminar5.UI.Views.Extensions.GenErase
{
    /// <summary>
    /// Interaction logic for GenSwapPanel.xaml
    /// </summary>
    public partial class GenSwapPanel : UserControl
    {
        public GenSwapPanel()
        {
            InitializeComponent();
        }
    }
}
