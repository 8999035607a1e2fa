/*
 * Shows a collection of draggable, selectable spots on a Canvas. Each item gets a Border container
 * that hosts its templated content and an ElementMouseDragBehavior. When a container is prepared,
 * its drag state, position and selection are bound to item properties named by three string path
 * properties. Pressing the left mouse button over a spot selects its item before the press reaches
 * the spot. The path properties are read only when a container is prepared, so changing them later
 * affects only containers prepared afterwards.
 */
using Luminar5.UI.Behaviors;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Luminar5.UI.Views.Controls.StudioLight
{
    public class StudioLightSpotsControl : Selector
    {
        public override void OnApplyTemplate()
        {
            // Replaces any panel set from outside with a Canvas each time the template is applied;
            // a Canvas places children by their Left/Top attached values instead of stacking them.
            ItemsPanel = new ItemsPanelTemplate(new(typeof(Canvas)));
            base.OnApplyTemplate();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // ItemTemplate is copied once when the container is built, so later changes to
            // ItemTemplate do not reach existing containers.
            var container = new Border()
            {
                Child = new ContentPresenter()
                {
                    ContentTemplate = ItemTemplate
                }
            };

            Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(container).Add(new ElementMouseDragBehavior());
            // A Binding with no path or source binds Content to the data context, which the item
            // container generator sets to the item, so the ContentPresenter renders the item
            // through the template.
            BindingOperations.SetBinding(container.Child, ContentPresenter.ContentProperty, new Binding());
            return container;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject container, object item)
        {
            // Containers built by GetContainerForItemOverride carry exactly one
            // ElementMouseDragBehavior, which First expects to find here.
            var behavior = Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(container).OfType<ElementMouseDragBehavior>().First();

            if ( !string.IsNullOrEmpty(IsDraggingPropertyPath) )
            {
                // OneWayToSource: the behavior reports its drag state into the item, but the item
                // cannot push a value back.
                BindingOperations.SetBinding(behavior, ElementMouseDragBehavior.IsDraggingProperty, new Binding()
                {
                    Path = new PropertyPath(IsDraggingPropertyPath),
                    Mode = BindingMode.OneWayToSource
                });
            }

            if ( !string.IsNullOrEmpty(PositionPropertyPath) )
            {
                // TwoWay lets a drag write the new position into the item and lets the item push a
                // position back to the behavior.
                BindingOperations.SetBinding(behavior, ElementMouseDragBehavior.PositionProperty, new Binding()
                {
                    Path = new PropertyPath(PositionPropertyPath),
                    Mode = BindingMode.TwoWay
                });
            }

            if ( !string.IsNullOrEmpty(IsSelectedPropertyPath) )
            {
                // Binds Selector.IsSelected on the container to the item's flag in both
                // directions, so selection made from the item or by clicking stays in step.
                BindingOperations.SetBinding(container, IsSelectedProperty, new Binding()
                {
                    Path = new PropertyPath(IsSelectedPropertyPath),
                    Mode = BindingMode.TwoWay
                });
            }

            base.PrepareContainerForItemOverride(container, item);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Presses on empty canvas, or on elements not inside one of this control's containers,
            // leave the selection unchanged; ItemFromContainer maps the hit container back to its
            // data item.
            if ( e.OriginalSource is UIElement originalSource && ContainerFromElement(originalSource) is UIElement uiElement )
            {
                SelectedItem = ItemContainerGenerator.ItemFromContainer(uiElement);
            }

            base.OnPreviewMouseLeftButtonDown( e );
        }

        public static readonly DependencyProperty IsDraggingPropertyPathProperty
            = DependencyProperty.Register(nameof(IsDraggingPropertyPath), typeof(string), typeof(StudioLightSpotsControl));

        public string IsDraggingPropertyPath
        {
            get => (string)GetValue(IsDraggingPropertyPathProperty);
            set => SetValue(IsDraggingPropertyPathProperty, value);
        }

        public static readonly DependencyProperty PositionPropertyPathProperty
            = DependencyProperty.Register(nameof(PositionPropertyPath), typeof(string), typeof(StudioLightSpotsControl));

        public string PositionPropertyPath
        {
            get => (string)GetValue(PositionPropertyPathProperty);
            set => SetValue(PositionPropertyPathProperty, value);
        }

        public static readonly DependencyProperty IsSelectedPropertyPathProperty
            = DependencyProperty.Register(nameof(IsSelectedPropertyPath), typeof(string), typeof(StudioLightSpotsControl));

        public string IsSelectedPropertyPath
        {
            get => (string)GetValue(IsSelectedPropertyPathProperty);
            set => SetValue(IsSelectedPropertyPathProperty, value);
        }
    }
}
