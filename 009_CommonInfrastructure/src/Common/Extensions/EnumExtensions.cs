using System;
using System.ComponentModel;
using System.Reflection;

namespace Common.Infrastructure.Common.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The value's Description attribute, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }
    }
}
