using System.Windows;

namespace Common.PresetsList.Views
{
    /// <summary>
    /// The dialog that asks for a look's new name; its DataContext is a RenamePresetViewModel.
    /// </summary>
    public partial class RenamePresetView : Window
    {
        public RenamePresetView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog and gives true when the look is to be renamed.
        /// </summary>
        public bool? ShowView()
        {
            return ShowDialog();
        }
    }
}
