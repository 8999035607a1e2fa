using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Ui;
using Common.MVVM.Controls;
using Common.MVVM.Extensions;
using Luminar5.UI.Events.ArrangePanel;
using Luminar5.UI.ViewModels;
using Luminar5.UI.ViewModels.LeftPanel.Layers;
using Luminar5.UI.ViewModels.RightPanel;
using Prism.Events;

namespace Luminar5.UI.Views.LeftPanel.Layers
{
    /// <summary>
    /// Interaction logic for LayersView.xaml.
    /// </summary>
    public partial class LayersView
    {
        /// <summary>
        /// A row dragged to another place and the rows selected are handed to the view model's
        /// commands.
        /// </summary>
        public LayersView()
        {
            InitializeComponent();
            AddHandler(ArrangePanel.OrderChangedEvent, new RoutedEventHandler((sender, e) =>
                (DataContext as LayersViewModel)?.OrderChangedCommand.Execute(((ItemMovedEventArgs)e).Parameters)));
            LayersList.SelectionChanged += (sender, e) =>
                (DataContext as LayersViewModel)?.SelectionChangedCommand.Execute(new ObservableCollection<object>(LayersList.SelectedItems.Cast<object>()));
        }
    }
}
