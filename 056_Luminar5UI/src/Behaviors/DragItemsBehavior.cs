/*
 * Lets items inside an ItemsControl be dragged with the left mouse button and reports drops on
 * them to a view-model command. Setting the AllowDrag attached property to true stores a fresh
 * instance of this class on the element and subscribes static Loaded, PreviewMouseDown and Drop
 * handlers. Those handlers read the instance back from the DragItemsBehavior attached property and
 * call its instance methods. On Loaded, the instance takes its Command from the nearest
 * container's IDroppingContainerElement data context. Drag starts a drag with the item's
 * DataContext; Drop executes the Command with the item found under the drop point.
 */
using Common.MVVM.Helper;
using Common.UI.DragDrop;
using Luminar.DAM.Library.DragAndDrop;
using Luminar.DAM.Library.Interfaces;
using Prism.Commands;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Luminar5.UI.Behaviors;

/// <summary>
/// Instances here serve as per-element state holders, created by the AllowDrag callback, rather
/// than being attached through the Behaviors collection.
/// </summary>
public class DragItemsBehavior : Microsoft.Xaml.Behaviors.Behavior<FrameworkElement>
{
    public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
        "Command", typeof(DelegateCommand<DropData>), typeof(DragItemsBehavior));

    /// <summary>
    /// Holds the per-element instance, so static event handlers can reach the Command resolved for
    /// that specific element.
    /// </summary>
    public static readonly DependencyProperty DragItemsBehaviorProperty = DependencyProperty.RegisterAttached(
        "DragItemsBehavior", typeof(DragItemsBehavior), typeof(DragItemsBehavior));

    /// <summary>
    /// Defaults to false, so no handlers exist on an element until it is explicitly set to true.
    /// </summary>
    public static readonly DependencyProperty AllowDragProperty = DependencyProperty.RegisterAttached(
        "AllowDrag", typeof(bool), typeof(DragItemsBehavior), new PropertyMetadata(false, AllowDragPropertyChanged));

    public DelegateCommand<DropData> Command
    {
        get => (DelegateCommand<DropData>)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    #region DragItemsBehavior
    public static DragItemsBehavior GetDragItemsBehavior(DependencyObject obj)
    {
        return (DragItemsBehavior)obj.GetValue(DragItemsBehaviorProperty);
    }

    public static void SetDragItemsBehavior(DependencyObject obj, DragItemsBehavior value)
    {
        obj.SetValue(DragItemsBehaviorProperty, value);
    }
    #endregion

    public static bool GetAllowDrag(DependencyObject obj)
    {
        return (bool)obj.GetValue(AllowDragProperty);
    }

    public static void SetAllowDrag(DependencyObject obj, bool value)
    {
        obj.SetValue(AllowDragProperty, value);
    }

    private static void AllowDragPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The change to true wires the handlers once; setting it back to false detaches them.
        if (!(bool)e.NewValue)
        {
            if (d is FrameworkElement oldElement)
            {
                oldElement.Loaded -= OnLoaded;
                oldElement.PreviewMouseDown -= OnMouseDown;
                oldElement.Drop -= OnDrop;
                SetDragItemsBehavior(oldElement, null);
            }
            return;
        }

        if (d is FrameworkElement element)
        {
            // Removing before adding means each handler ends up subscribed at most once per
            // element.
            element.Loaded -= OnLoaded;
            element.PreviewMouseDown -= OnMouseDown;
            element.Drop -= OnDrop;

            // A new instance replaces any earlier one, so its Command is empty until OnLoaded
            // fills it again.
            var dragItemsBehavior = new DragItemsBehavior();
            SetDragItemsBehavior(element, dragItemsBehavior);

            // The command can't be resolved yet because the element may not be in the visual tree;
            // it is looked up on Loaded instead, or now if the element has already loaded.
            element.Loaded += OnLoaded;
            element.PreviewMouseDown += OnMouseDown;
            element.Drop += OnDrop;
            if (element.IsLoaded)
                OnLoaded(element, new RoutedEventArgs());
        }
    }

    private static void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement element)
        {
            var parent = UIHelper.FindParent<ItemsControl, IDroppingContainerElement>(element);
            var behavior = GetDragItemsBehavior(element);
            // With no matching container, Command stays null and the null-conditional Execute in
            // Drop ignores drops on this element.
            if (parent != null)
            {
                if (parent.DataContext is IDroppingContainerElement vm)
                    behavior.Command = vm.ItemDroppedCommand;
            }
        }
    }

    private static void OnDrop(object sender, DragEventArgs e)
    {
        if (sender is not UIElement element)
            return;

        var behavior = GetDragItemsBehavior(element);
        if (behavior is null)
            return;

        behavior.Drop(element, e);
    }

    private void Drop(object sender, DragEventArgs e)
    {
        if (sender is not FrameworkElement element)
            return;

        // Search order: ancestor ContentPresenter, ancestor ContentControl, then descendant
        // ContentPresenter and descendant ContentControl; the first hit wins.
        var item = (e.OriginalSource as FrameworkElement).FindParent<ContentPresenter, IDraggedElement>();
        if (item == null)
        {
            item = (e.OriginalSource as FrameworkElement).FindParent<ContentControl, IDraggedElement>();
            if (item == null)
            {
                item = (e.OriginalSource as FrameworkElement).FindChild<ContentPresenter, IDraggedElement>();
                if (item == null)
                {
                    item = (e.OriginalSource as FrameworkElement).FindChild<ContentControl, IDraggedElement>();
                }
            }
        }

        if (item is null)
            return;

        // Passes both the matched item and the raw drag arguments, so the command can read the
        // dropped data itself.
        Command?.Execute(new DropData() { Sender = item, Args = e });
    }

    private static void OnMouseDown(object sender, MouseEventArgs e)
    {
        // Right and middle clicks never start a drag.
        if (e.LeftButton != MouseButtonState.Pressed)
            return;

        if (sender is not FrameworkElement element)
            return;

        var behavior = GetDragItemsBehavior(element);
        if (behavior is null)
            return;

        behavior.Drag(element, e);
    }

    private bool HasAnotherDraggableItem(MouseEventArgs e)
    {
        if (e.OriginalSource is not FrameworkElement source)
            return false;

        // Presses inside a Slider or text box are left alone so those controls keep their own
        // mouse dragging and text selection.
        return source.FindParent<Slider>() is not null || source.FindParent<TextBoxBase>() is not null;
    }

    private void Drag(object sender, MouseEventArgs e)
    {
        if (HasAnotherDraggableItem(e))
            return;

        // Unlike Drop, only ancestors are searched here, so a press must land inside an item's
        // container.
        var item = (e.OriginalSource as FrameworkElement).FindParent<ContentPresenter, IDraggedElement>();
        if (item is null)
        {
            item = (e.OriginalSource as FrameworkElement).FindParent<ContentControl, IDraggedElement>();
        }
        if (item is null)
            return;

        // The position is measured relative to the application's main window, not to the element.
        Point mousePos = e.GetPosition(System.Windows.Application.Current.MainWindow);
        // The DataContext's runtime type is used as the data format, so a drop target can query
        // the payload by that type.
        DataObject data = new DataObject(item.DataContext?.GetType(), item.DataContext);

        item.BeginDragDrop(data, mousePos);
    }
}
