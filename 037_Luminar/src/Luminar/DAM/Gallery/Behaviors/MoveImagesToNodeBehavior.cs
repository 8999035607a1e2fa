/*
 * Starts a WPF drag-and-drop of image models from any element whose AllowDragByThisElement
 * attached property is true. Setting it true adds an instance of this behavior to the element, and
 * one static mouse-move handler serves all such elements. While the left button stays down, moves
 * are counted and the start point is recorded once. Past the system drag distance, the list last
 * set through ImagesListToDrop goes to DragDrop.DoDragDrop while an adorner follows the pointer.
 * The move counter and the image list are static, so every element shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Common.MVVM.Helper;
using Common.UserControls.Controls;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Gallery.Behaviors
{
    public class MoveImagesToNodeBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty AllowDragByThisElementProperty =
            DependencyProperty.RegisterAttached(nameof(AllowDragByThisElement),
                typeof(bool),
                typeof(MoveImagesToNodeBehavior),
                new PropertyMetadata(false, AllowDragByThisElementPropertyChanged));

        public static readonly DependencyProperty ImagesListToDropProperty =
            DependencyProperty.RegisterAttached(nameof(ImagesListToDrop),
                typeof(IEnumerable<IDAMImageModel>),
                typeof(MoveImagesToNodeBehavior),
                new PropertyMetadata(new List<IDAMImageModel>(), OnImagesListToDropPropertyChanged));

        /// <summary>
        /// Threshold for IsEnoughDelayed: it answers true only once the counter exceeds 2, so from
        /// a count of 0 the first three pressed moves are swallowed and the fourth proceeds.
        /// </summary>
        private const int MinMouseMovements = 2;

        /// <summary>
        /// Static, so one count serves every element; any move without the left button resets it to
        /// 0.
        /// </summary>
        private static int _countMouseMovements;

        /// <summary>
        /// Last ImagesListToDrop value set on any element; every drag carries this list.
        /// </summary>
        private static IEnumerable<IDAMImageModel> _selectedImageModels;

        /// <summary>
        /// Pointer position relative to the window when the gesture began; BeginDrag and
        /// ListDragOver measure from it.
        /// </summary>
        private Point _dragStartPoint;

        private bool _drag;

        /// <summary>
        /// Adorner built from the dragged item's ContentPresenter, created per drag and removed
        /// when DoDragDrop returns.
        /// </summary>
        private DragAdorner _dragAdorner;

        public bool AllowDragByThisElement
        {
            get => (bool)GetValue(AllowDragByThisElementProperty);
            set => SetValue(AllowDragByThisElementProperty, value);
        }

        public IEnumerable<IDAMImageModel> ImagesListToDrop
        {
            get => (IEnumerable<IDAMImageModel>)GetValue(ImagesListToDropProperty);
            set => SetValue(ImagesListToDropProperty, value);
        }

        public static bool GetAllowDragByThisElement(DependencyObject element) => (bool)element.GetValue(AllowDragByThisElementProperty);

        public static void SetAllowDragByThisElement(DependencyObject element, bool value) => element.SetValue(AllowDragByThisElementProperty, value);

        public static IEnumerable<IDAMImageModel> GetImagesListToDrop(DependencyObject element) => (IEnumerable<IDAMImageModel>)element.GetValue(ImagesListToDropProperty);

        public static void SetImagesListToDrop(DependencyObject element, IEnumerable<IDAMImageModel> value) => element.SetValue(ImagesListToDropProperty, value);

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        /// <summary>
        /// Keeps at most one MoveImagesToNodeBehavior in the element's Interaction behaviors: true
        /// adds one when none is present, false removes the existing one. So _drag and the start
        /// point live per element, while the mouse handler is static.
        /// </summary>
        private static void AllowDragByThisElementPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is UIElement senderUiElement))
            {
                return;
            }

            senderUiElement.MouseMove += DraggingElementPreviewMouseMove;

            var behaviors = Interaction.GetBehaviors(senderUiElement);

            if (!((args.NewValue is bool isActive) && isActive))
            {
                if (behaviors.FirstOrDefault(b => b is MoveImagesToNodeBehavior) is MoveImagesToNodeBehavior item)
                {
                    behaviors.Remove(item);
                    senderUiElement.MouseMove -= DraggingElementPreviewMouseMove;
                }

                return;
            }

            if (behaviors.FirstOrDefault(b => b is MoveImagesToNodeBehavior) != null)
            {
                return;
            }

            behaviors.Add(new MoveImagesToNodeBehavior());

            senderUiElement.MouseMove += DraggingElementPreviewMouseMove;
        }

        private static void OnImagesListToDropPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The most recent setter on any element wins; null here counts as empty in BeginDrag.
            _selectedImageModels = args.NewValue as IEnumerable<IDAMImageModel>;
        }

        /// <summary>
        /// A release ends the gesture for that element; a pressed move finds the window and the
        /// element's behavior, waits out the move count, then records the start point and tries the
        /// drag.
        /// </summary>
        private static void DraggingElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _countMouseMovements = 0;
                if (sender is UIElement releasedElement &&
                    Interaction.GetBehaviors(releasedElement).FirstOrDefault(b => b is MoveImagesToNodeBehavior) is MoveImagesToNodeBehavior releasedBehavior)
                {
                    releasedBehavior._drag = false;
                }
                return;
            }

            if (!(sender is UIElement senderUiElement))
            {
                return;
            }

            var parent = UIHelper.FindParent<Window>(senderUiElement);
            if (parent == null)
            {
                return;
            }

            var behavior = Interaction.GetBehaviors(senderUiElement).FirstOrDefault(b => b is MoveImagesToNodeBehavior) as MoveImagesToNodeBehavior;

            if (behavior == null || !behavior.IsEnoughDelayed())
            {
                return;
            }

            // InitDrag must run first, since it sets the start point BeginDrag measures against.
            behavior.InitDrag(parent, e);
            behavior.BeginDrag(sender, e);
        }

        /// <summary>
        /// Counts 0, 1 and 2 increment and return false; from 3 on it returns true without
        /// incrementing until a release resets it.
        /// </summary>
        private bool IsEnoughDelayed()
        {
            if (_countMouseMovements > MinMouseMovements)
            {
                return true;
            }

            _countMouseMovements++;
            return false;
        }

        private void InitDrag(Window parent, MouseEventArgs e)
        {
            // _drag is cleared when the button is up or the drop ends, so the start point is taken
            // once per gesture.
            if (e.LeftButton != MouseButtonState.Pressed || _drag)
            {
                return;
            }

            _dragStartPoint = e.GetPosition(parent);

            _drag = true;
        }

        /// <summary>
        /// DoDragDrop blocks until drop or cancel, so the cleanup after it runs once per drag.
        /// </summary>
        private void BeginDrag(object sender, MouseEventArgs e)
        {
            // _selectedImageModels stays null until ImagesListToDrop changes; null counts as empty.
            if (e.LeftButton != MouseButtonState.Pressed || _selectedImageModels?.Any() != true)
            {
                return;
            }

            Point currentPosition = e.GetPosition(null);

            Vector diff = _dragStartPoint - currentPosition;

            // Either axis reaching its system minimum starts the drag; with both minimums at 4, a
            // 3 by 2 move waits and a 4 by 0 move starts.
            if (Math.Abs(diff.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(diff.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // The ContentPresenter above the element under the pointer is what gets dragged and
            // drawn; with none, no drag starts.
            var senderPresenter = UIHelper.FindParent<ContentPresenter>((Visual)e.OriginalSource);

            if (senderPresenter == null)
            {
                return;
            }

            var parent = UIHelper.FindParent<Window>(senderPresenter);

            if (parent == null)
            {
                return;
            }

            _dragAdorner = DragAdorner.CreateAdorner(parent, senderPresenter);

            // Attached before DoDragDrop and detached right after it, so the adorner moves only
            // during this drag.
            parent.PreviewDragOver += ListDragOver;

            // The list's type is the data format, so drop targets read it back by that same type.
            var dataObject = new DataObject(typeof(IEnumerable<IDAMImageModel>),  _selectedImageModels);

            DragDrop.DoDragDrop(senderPresenter, dataObject, DragDropEffects.Move);

            _drag = false;

            parent.PreviewDragOver -= ListDragOver;

            _dragAdorner.RemoveSelf();
        }


        /// <summary>
        /// Shifts the adorner by the pointer's movement since the start point, both relative to the
        /// window: start (100, 50) and pointer (130, 80) give OffsetLeft 30 and OffsetTop 30.
        /// </summary>
        private void ListDragOver(object sender, DragEventArgs args)
        {
            if (!(sender is FrameworkElement senderElement))
            {
                return;
            }

            var currentPosition = args.GetPosition(senderElement);

            var offsetY = 0d;
            var offsetX = 0d;

            if (_dragAdorner == null)
            {
                return;
            }

            _dragAdorner.OffsetTop = currentPosition.Y - _dragStartPoint.Y + offsetY;
            _dragAdorner.OffsetLeft = currentPosition.X - _dragStartPoint.X + offsetX;
        }
    }
}
