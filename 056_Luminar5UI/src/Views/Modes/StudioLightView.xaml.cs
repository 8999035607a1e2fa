/*
 * Hosts the studio light overlay. The constructor builds its own StudioLightViewModel from the
 * injected services. Wheel input is raised again as a preview wheel event on the imageView
 * element's content. IsMouseOverImageView records whether the pointer is over the spots control or
 * over an element inside it. That flag is refreshed on mouse move and mouse leave only while
 * nothing holds mouse capture, and unconditionally when a context menu closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Managers;
using Luminar5.UI.ViewModels.Modes;
using Prism.Events;

namespace Luminar5.UI.Views.Modes
{
    public partial class StudioLightView
    {
        public StudioLightView(IImageView imageView, IRenderManager renderManager, IEventAggregator eventAggregator, SteplessHistoryManager steplessHistoryManager)
        {
            InitializeComponent();

            // The view model is created here rather than injected, so each new view gets its own
            // instance that shares the passed services.
            var studioLightViewModel = new StudioLightViewModel(imageView, renderManager, eventAggregator, steplessHistoryManager);
            DataContext = studioLightViewModel;
        }
        // Properties

        public bool IsMouseOverImageView
        {
            get => (bool)GetValue(IsMouseOverImageViewProperty);
            set => SetValue(IsMouseOverImageViewProperty, value);
        }

        public static readonly DependencyProperty IsMouseOverImageViewProperty =
            DependencyProperty.Register(nameof(IsMouseOverImageView), typeof(bool), typeof(StudioLightView), new PropertyMetadata(default(bool)));

        // Overrides

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            // New args are built because the incoming ones are already being routed; copying the
            // device, timestamp and delta lets the image content receive the same wheel step as a
            // preview event.
            var newEventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = PreviewMouseWheelEvent
            };

            (imageView.Content as UIElement)?.RaiseEvent(newEventArg);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // While any element holds mouse capture, the flag keeps its last value.
            if (e.MouseDevice.Captured == null)
            {
                UpdateIsMouseOverImageView();
            }

            base.OnPreviewMouseMove(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (e.MouseDevice.Captured == null)
            {
                UpdateIsMouseOverImageView();
            }

            base.OnMouseLeave(e);
        }

        protected override void OnContextMenuClosing(ContextMenuEventArgs e)
        {
            // This refresh has no capture check, because the pointer may be somewhere else once
            // the menu closes.
            UpdateIsMouseOverImageView();

            base.OnContextMenuClosing(e);
        }

        // Private

        private void UpdateIsMouseOverImageView()
        {
            var isMouseOverContextMenu = false;

            if (Mouse.DirectlyOver is FrameworkElement directlyOverFrameworkElement)
            {
                // IsAncestorOf returns false for the control itself, so this catches only
                // descendants under the pointer.
                isMouseOverContextMenu = studioLightSpotsControl.IsAncestorOf(directlyOverFrameworkElement);
            }

            // Tests the pointer against the control's own rendered bounds in its coordinates; for
            // example, a size of 400x300 with the pointer at (410, 20) gives false.
            var isMouseOverStudioLightSpots = new Rect(studioLightSpotsControl.RenderSize)
                .Contains(Mouse.GetPosition(studioLightSpotsControl));

            // Either test is enough, so a descendant that sticks out beyond the bounds still
            // counts.
            IsMouseOverImageView = isMouseOverStudioLightSpots || isMouseOverContextMenu;
        }

        /// <summary>
        /// Nothing happens if the data context is not a StudioLightViewModel.
        /// </summary>
        private void OnSpotsSizeChanged(object sender, SizeChangedEventArgs e) =>
            (DataContext as StudioLightViewModel)?.SetAreaSize(e.NewSize);

    }
}
