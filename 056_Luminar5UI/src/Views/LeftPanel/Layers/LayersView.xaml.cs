using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Ui;
using Common.MVVM.Controls;
using Common.MVVM.Extensions;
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
        /// The view has no logic beyond loading its XAML.
        /// </summary>
        public LayersView()
        {
            InitializeComponent();
        }
    }
}
