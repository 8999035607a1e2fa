/*
 * Sets a named property on an object by reflection, both when the trigger fires and whenever
 * PropertyValue changes. TargetObject selects the object and falls back to the element the action
 * is attached to. PropertyValue is written as it is, with no type conversion.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;

namespace Common.MVVM.Extensions
{
    public class SetPropertyAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty PropertyNameProperty
            = DependencyProperty.Register("PropertyName", typeof(String), typeof(SetPropertyAction));

        public static readonly DependencyProperty PropertyValueProperty
            = DependencyProperty.Register("PropertyValue", typeof(Object), typeof(SetPropertyAction), new PropertyMetadata(null, OnPropertyValueChanged));

        public static readonly DependencyProperty TargetObjectProperty
            = DependencyProperty.Register("TargetObject", typeof(Object), typeof(SetPropertyAction));

        public string PropertyName
        {
            get => (string)GetValue(PropertyNameProperty);
            set => SetValue(PropertyNameProperty, value);
        }

        public object PropertyValue
        {
            get => GetValue(PropertyValueProperty);
            set => SetValue(PropertyValueProperty, value);
        }

        private static void OnPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SetPropertyAction setPropertyAction)
            {
                // The parameter passed here is ignored by Invoke. If this runs before attachment
                // while TargetObject is null, target is null and Invoke does nothing.
                setPropertyAction.Invoke(null);
            }
        }

        public object TargetObject
        {
            get => GetValue(TargetObjectProperty);
            set => SetValue(TargetObjectProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            object target = TargetObject ?? AssociatedObject;
            
            // NonPublic is included, so non-public instance properties can be set as well as
            // public ones.
            BindingFlags bindFlags = BindingFlags.Instance 
                | BindingFlags.Public 
                | BindingFlags.NonPublic
                | BindingFlags.InvokeMethod;
            
            // Invoke returns without a write when PropertyName is null, there is no target, or no
            // property matches. A value of an incompatible type makes SetValue throw.
            PropertyInfo propertyInfo = PropertyName == null ? null : target?.GetType()
                .GetProperty(PropertyName, bindFlags);
            
            if (propertyInfo == null)
                return;
            
            propertyInfo.SetValue(target, PropertyValue);
        }
    }
}
