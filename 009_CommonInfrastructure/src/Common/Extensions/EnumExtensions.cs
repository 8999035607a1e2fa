using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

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

        /// <summary>
        /// The name the value is written under: its EnumMember attribute's value, or its name.
        /// </summary>
        public static string GetMember(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            return field?.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? name;
        }

        /// <summary>
        /// The member whose description (or name) is the text; the type's default when none is.
        /// </summary>
        public static T ParseByDescription<T>(this string description) where T : Enum
        {
            // Read member by member, so a value with two names is read under either of them.
            var field = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => (f.GetCustomAttribute<DescriptionAttribute>()?.Description ?? f.Name) == description);
            return field == null ? default : (T)field.GetValue(null);
        }

        /// <summary>
        /// The member declared after the value; the value itself when it is the last.
        /// </summary>
        public static T GetNext<T>(this T value) where T : struct, Enum
        {
            var values = (T[])Enum.GetValues(typeof(T));
            var index = Array.IndexOf(values, value);
            return index + 1 < values.Length ? values[index + 1] : value;
        }

        /// <summary>
        /// The member declared before the value; the value itself when it is the first.
        /// </summary>
        public static T GetPrevious<T>(this T value) where T : struct, Enum
        {
            var values = (T[])Enum.GetValues(typeof(T));
            var index = Array.IndexOf(values, value);
            return index > 0 ? values[index - 1] : value;
        }
    }
}
