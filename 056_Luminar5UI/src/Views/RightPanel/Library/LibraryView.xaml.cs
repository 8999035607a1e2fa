using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Infrastructure.Interfaces;
using Luminar.DAM.Library.ViewModels;
using Luminar5.Core.Templates.Navigation;
using Sydalin.DAM.Library.ViewModels;

namespace Luminar5.UI.Views.RightPanel.Library;

public partial class LibraryView : UserControl, IView
{
      /// <summary>
      /// Explicit implementation exposes the WPF DataContext through IView.
      /// </summary>
      object IView.DataContext => DataContext;

    public LibraryView()
    {
        InitializeComponent();
    }

    Task IView.OnNavigateToAsync()
    {
        (DataContext as INavigationItem)?.OnNavigateTo();
        return Task.CompletedTask;
    }

    void IView.OnNavigateFrom()
    {
        (DataContext as INavigationItem)?.OnNavigateFrom();
    }

    /// <summary>
    /// The node selected in the tree is shown in the gallery.
    /// </summary>
    private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        if (DataContext is LibraryViewModelBase viewModel && e.NewValue is NodeViewModel node)
        {
            viewModel.SelectedNodeViewModel = node;
            viewModel.SelectCurrentNodeCommand.Execute();
        }
    }

    /// <summary>
    /// Images dragged from the gallery go to the node they are dropped on.
    /// </summary>
    private void OnNodeDrop(object sender, DragEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: NodeViewModel node } && node.ItemsDroppedCommand.CanExecute(e.Data))
        {
            node.ItemsDroppedCommand.Execute(e.Data);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Enter renames the node to the text typed; Escape leaves the name as it was.
    /// </summary>
    private void OnRenameKeyDown(object sender, KeyEventArgs e)
    {
        if (sender is TextBox { DataContext: NodeViewModel node } box)
        {
            if (e.Key == Key.Enter)
            {
                node.RenameCommand.Execute(box.Text);
            }
            else if (e.Key == Key.Escape)
            {
                node.IsEditing = false;
            }
        }
    }
}
