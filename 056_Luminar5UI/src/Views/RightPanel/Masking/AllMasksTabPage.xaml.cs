/*
 * A masking page whose code-behind does nothing beyond loading its markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar.Styles.UserControls;
using Luminar5.Core.Masking.Models;

namespace Luminar5.UI.Views.RightPanel.Masking
{
    public partial class AllMasksTabPage : Page
    {
        public AllMasksTabPage()
        {
            InitializeComponent();
        }
    }
}
