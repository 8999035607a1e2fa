using System.Windows;
using Common.Localizer.Helpers;
using Common.PresetsList.ViewModels;

namespace Common.PresetsList.Views
{
    /// <summary>
    /// Asks whether the look is to be deleted. Only Delete closes it with true.
    /// </summary>
    public partial class DeleteLookView : Window
    {
        public DeleteLookView(PresetItemViewModel look)
        {
            InitializeComponent();
            Title = "Delete".Translate();
            Question.Text = string.Format("Delete the look '{0}'?".Translate(), look.Name);
            DeleteButton.Content = "Delete".Translate();
            CancelButton.Content = "Cancel".Translate();
        }

        public bool? ShowView()
        {
            return ShowDialog();
        }

        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
