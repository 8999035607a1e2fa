/*
 * Code-behind for a masking page of the right panel; constructing it only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Base;
using Common.Infrastructure.Logging;
using Common.IO;
using Luminar5.Core.Masking.Tools;
using Luminar5.UI.RightPanel.ViewModels;

namespace Luminar5.UI.Views.RightPanel.Masking
{
    public partial class AiMaskingTabPage : Page
    {

        public AiMaskingTabPage()
        {
            // Builds the element tree from the page's XAML.
            InitializeComponent();
        }
    }
}
