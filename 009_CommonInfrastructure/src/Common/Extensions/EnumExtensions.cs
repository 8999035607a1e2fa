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
            return Enum.GetValues(typeof(T)).Cast<T>()
                .FirstOrDefault(value => value.GetDescription() == description);
        }
    }
}
