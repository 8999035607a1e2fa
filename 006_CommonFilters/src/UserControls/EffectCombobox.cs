/*
 * ComboBox subclass that adds a Caption string and a ComboboxWidth number as dependency properties
 * for templates and bindings to use. It also points its default style key at its own type, so WPF
 * applies a theme style keyed to EffectCombobox rather than the plain ComboBox style.
 */
namespace Common.Filters.UserControls
{
    using System.Windows;
    using System.Windows.Controls;

    public class EffectCombobox : ComboBox
    {
        static EffectCombobox()
        {
            // Neither property is given a default, so Caption starts as null and ComboboxWidth
            // starts at 0 until something sets them.
            CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(EffectCombobox), new PropertyMetadata());
            ComboboxWidthProperty = DependencyProperty.Register("ComboboxWidth", typeof(double), typeof(EffectCombobox), new PropertyMetadata());
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EffectCombobox), new FrameworkPropertyMetadata(typeof(EffectCombobox)));
        }

        public static readonly DependencyProperty CaptionProperty;
        public static readonly DependencyProperty ComboboxWidthProperty;

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public double ComboboxWidth
        {
            get => (double)GetValue(ComboboxWidthProperty);
            set => SetValue(ComboboxWidthProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
