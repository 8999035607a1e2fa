/*
 * Code-behind for a clone-stamp user control; after the markup loads, the caller-supplied object
 * that raises property-change notifications becomes its data context.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Luminar5.Styles.Controls.Move;
using Luminar5.UI.ViewModels.Modes;

namespace Luminar5.UI.Views.Modes
{
    public partial class L5CloneStampView : UserControl
    {
        public L5CloneStampView(INotifyPropertyChanged cloneStampViewModel)
        {
            InitializeComponent();
            DataContext = cloneStampViewModel;
        }
    }
}
