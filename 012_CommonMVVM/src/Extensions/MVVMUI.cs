/*
 * Declares a UserControl base that carries an IPopupInfo, and a trigger action that writes Value
 * into the source property behind the Property binding. Invoke reads the binding expression on
 * PropertyProperty to get the resolved source object and property name. It finds that property by
 * reflection, converts Value to the property's type, and sets it. Property therefore has to be set
 * through a Binding; its own DependencyProperty value is never read by Invoke.
 */
using Common.Infrastructure.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace Common.MVVM.Extensions
{
    public class EffectPopupControl : UserControl, IEffectPopupControl
    {
        public IPopupInfo PopupInfo { get; set; }
    }

    public class SetDataContextPropertyAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// This is the value written to the bound source property. It may be null, and then null is
        /// written.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(SetDataContextPropertyAction));
        
        public static readonly DependencyProperty PropertyProperty =
            DependencyProperty.Register(
                "Property",
                typeof(DependencyProperty), typeof(SetDataContextPropertyAction),
                new PropertyMetadata(null));
        
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public DependencyProperty Property
        {
            get => (DependencyProperty)GetValue(PropertyProperty);
            set => SetValue(PropertyProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            // GetBindingExpression returns null when Property is not data-bound, so both values
            // below become null.
            BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this, PropertyProperty);
            
            object dataContext = bindingExpression?.ResolvedSource;
            string parentPropertyName = bindingExpression?.ResolvedSourcePropertyName;

	        // Returns silently when there is no binding or the path is not resolved. This also
	        // keeps dataContext from being dereferenced while it is null.
	        if (string.IsNullOrEmpty(parentPropertyName))
		        return;

	        // Get parent property
	        System.Reflection.PropertyInfo pi = dataContext.GetType().GetProperty(parentPropertyName);
	        if (pi == null)
	        {
		        throw new ArgumentException("Property not found: " + parentPropertyName);
	        }

	        if (!pi.CanWrite)
	        {
		        throw new ArgumentException("Property is not settable: " + parentPropertyName);
	        }

	        object newValue = null;

	        // Convert method parameter value to the target property type
	        if (Value != null)
	        {
		        // The conversion tries an exact type match, then the target type's TypeConverter,
		        // then plain assignability. For example, the string "5" going to an int property
		        // passes CanConvertFrom and becomes 5.
		        Type sourceType = Value.GetType();
		        Type targetType = pi.PropertyType;

		        if (sourceType == targetType)
		        {
			        newValue = Value;

		        } 
		        else
		        {
			        System.ComponentModel.TypeConverter cnvFrom = System.ComponentModel.TypeDescriptor.GetConverter(targetType);
			        if (cnvFrom.CanConvertFrom(sourceType))
			        {
				        newValue = cnvFrom.ConvertFrom(Value);
			        }
			        else if (targetType.IsAssignableFrom(sourceType))
			        {
				        newValue = Value;
			        }
			        else
			        {
				        throw new ArgumentException(
					        $"Cannot convert type '{sourceType}' to '{targetType}'.");
			        }
		        }
	        }

	        //set parent property
	        pi.SetValue(dataContext, newValue);
        }
    }
}
