/*
 * Code-behind for a masking page of the right panel whose constructor only loads the XAML, so
 * whatever the page shows or does comes from that markup and its data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.Infrastructure.Base;
using Common.Infrastructure.Logging;
using Common.IO;
using Luminar.UI.Views;
using Luminar5.Core.Masking.Tools;
using Luminar5.UI.RightPanel.ViewModels;

namespace Luminar5.UI.Views.RightPanel.Masking
{
    public partial class BackgroundRemovalTabPage : Page
    {
        public BackgroundRemovalTabPage()
        {
            InitializeComponent();
        }
    }
}
