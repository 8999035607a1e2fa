using System;
using System.Linq;
using System.Reflection;

namespace Common.Infrastructure.Helpers
{
    public static class AttributeHelper
    {
        /// <summary>
        /// The first attribute of the type found on the members; null when none has one.
        /// </summary>
        public static T GetAttribute<T>(MemberInfo[] members) where T : Attribute
        {
            return members?.Select(member => member.GetCustomAttribute<T>()).FirstOrDefault(attribute => attribute != null);
        }
    }
}
