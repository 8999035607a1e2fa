/*
 * Code-behind for the recovery dialog window; it only loads its markup.
 */
using System.Windows;

namespace Luminar4.MainContent.Views
    {
    public partial class ReloadImageDialog : Window
        {
        public ReloadImageDialog()
            {
            InitializeComponent();
            }
        }
    }
