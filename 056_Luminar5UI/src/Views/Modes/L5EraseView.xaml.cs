/*
 * Code-behind for an erase user control; once the markup loads, the supplied notifying object
 * becomes its data context.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Luminar5.Styles.Controls.Move;

namespace Luminar5.UI.Views.Modes
{
    public partial class L5EraseView : UserControl
    {
        public L5EraseView(INotifyPropertyChanged eraseViewModel)
        {
            InitializeComponent();
            DataContext = eraseViewModel;
        }
    }
}
