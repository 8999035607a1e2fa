/*
 * Wraps one instrument's filter view in a host and reports mouse hover changes to subscribers. The
 * constructor builds an L5FilterView over the same instrument, places it in EditHost, stores the
 * raw-edit flag and edit id, and hooks Loaded and Unloaded. While the view is loaded, a property
 * descriptor watches IsMouseOver, and each change raises Hovered with the current value. Unloading
 * detaches that watch, so hover is reported only between the two events.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Views.Filters;

namespace Luminar5.UI.Views.RightPanel.Filters
{
    public partial class EditFilterView : BaseFilterView, Luminar.Filters.Interfaces.IEditFilterView
    {
        public event EventHandler<bool> Hovered;

        public bool IsEditRaw { get; }

        public string EditId { get; }

        /// <summary>
        /// Defaults to true, so a new view counts as active until a caller sets it otherwise.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(EditFilterView), new PropertyMetadata(true));

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(
        nameof(IsHighlighted), typeof(bool), typeof(EditFilterView), new PropertyMetadata(false));

        public bool IsHighlighted
        {
            get => (bool)GetValue(IsHighlightedProperty);
            set => SetValue(IsHighlightedProperty, value);
        }

        public EditFilterView(IInstrument dataContext, bool isEditRaw, string id)
            : base(dataContext)
        {
            InitializeComponent();
            EditHost.Content = new L5FilterView(dataContext);
            IsEditRaw = isEditRaw;
            EditId = id;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // add handler for isMouseOver property changed event
            var descriptor = DependencyPropertyDescriptor.FromProperty(UIElement.IsMouseOverProperty, typeof(EditFilterView));
            descriptor?.AddValueChanged(this, IsMouseOverChangedCallback);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // remove handler for isMouseOver property changed event
            var descriptor = DependencyPropertyDescriptor.FromProperty(UIElement.IsMouseOverProperty, typeof(EditFilterView));
            // Removal needs the same method as the one added on load so that handler is found;
            // otherwise the descriptor keeps holding this view.
            descriptor?.RemoveValueChanged(this, IsMouseOverChangedCallback);
        }

        private void IsMouseOverChangedCallback(object sender, EventArgs e)
        {
            // Passes IsMouseOver itself, so subscribers get true when the pointer enters and false
            // when it leaves.
            Hovered?.Invoke(this, IsMouseOver);
        }
    }
}
