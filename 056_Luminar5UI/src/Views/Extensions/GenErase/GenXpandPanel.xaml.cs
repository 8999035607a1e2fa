/*
 * Code-behind for a panel that only loads its XAML-defined layout; it declares no state or event
 * handlers of its own.
 */
using Luminar.UI.Helpers;
using Luminar5.UI.Commands;
using Luminar5.UI.Contracts;
using Luminar5.UI.Contracts.ViewModels;
using Luminar5.UI.Models;
using Luminar5.UI.Resources;
using Luminar5.UI.ViewModels;
using Luminar5.UI.ViewModels.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Luminar5.UI.Views.Extensions.GenErase
{
    /// <summary>
    /// Interaction logic for GenXpandPanel.xaml
    /// </summary>
    public partial class GenXpandPanel : UserControl
    {
        public GenXpandPanel()
        {
            // InitializeComponent builds the element tree declared in the markup and has to run
            // before any named element of the panel is used.
            InitializeComponent();
        }
    }
}
