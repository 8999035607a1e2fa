/*
 * Exposes one integer, Count, as a bindable dependency property on a user control whose layout is
 * loaded from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar5.UI.Views.Controls
{
    public partial class CounterControl : UserControl
    {
        public CounterControl()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a default of 0 and no change callback or coercion, so any integer is
        /// stored as given.
        /// </summary>
        public static readonly DependencyProperty CountProperty
            = DependencyProperty.Register
              (
               nameof(Count), typeof(int), typeof(CounterControl),
               new PropertyMetadata(0)
              );

        public int Count
        {
            get => (int)GetValue(CountProperty);
            set => SetValue(CountProperty, value);
        }
    }
}
