/*
 * CheckBox subclass that adds a Caption string and a CheckboxWidth number as dependency properties
 * for templates and bindings to use. It also points its default style key at its own type, so WPF
 * looks up a theme style keyed to EffectCheckbox rather than the plain CheckBox style.
 */
namespace Common.Filters.UserControls
{
    using System.Windows;
    using System.Windows.Controls;

    public class EffectCheckbox : CheckBox
    {
        static EffectCheckbox()
        {
            // Neither property is given a default, so Caption starts as null and CheckboxWidth
            // starts at 0 until something sets them.
            CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(EffectCheckbox), new PropertyMetadata());
            CheckboxWidthProperty = DependencyProperty.Register("CheckboxWidth", typeof(double), typeof(EffectCheckbox), new PropertyMetadata());
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EffectCheckbox), new FrameworkPropertyMetadata(typeof(EffectCheckbox)));
        }

        public static readonly DependencyProperty CaptionProperty;
        public static readonly DependencyProperty CheckboxWidthProperty;

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public double CheckboxWidth
        {
            get => (double)GetValue(CheckboxWidthProperty);
            set => SetValue(CheckboxWidthProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
