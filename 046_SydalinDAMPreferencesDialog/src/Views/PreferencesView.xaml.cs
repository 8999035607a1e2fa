using System.Windows;

namespace Luminar.DAM.PreferencesDialog.Views
{
    /// <summary>
    /// The preferences dialog's window; its view model is set as its DataContext.
    /// </summary>
    public partial class PreferencesView : Window
    {
        public PreferencesView()
        {
            InitializeComponent();
        }
    }
}
