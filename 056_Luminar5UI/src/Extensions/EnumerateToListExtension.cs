/*
 * Markup extension that turns the standard values of a type's TypeDescriptor converter, such as an
 * enum's members, into a list, passing each value through Converter.
 */
namespace Luminar5.UI.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    public class EnumerateToListExtension : MarkupExtension
    {
        public Type Type { get; set; }

        public IValueConverter Converter { get; set; }

        public EnumerateToListExtension(Type type)
        {
            Type = type;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var items = TypeDescriptor.GetConverter(Type).GetStandardValues(serviceProvider as ITypeDescriptorContext);
            var list = new List<object>();
            // A type with no standard values yields an empty list; when there are values,
            // Converter must be set or the loop throws.
            if (items != null)
            {
                foreach (var item in items)
                {
                    list.Add(Converter.Convert(item, typeof(object), null, CultureInfo.InvariantCulture));
                }
            }

            return list;
        }
    }
}
