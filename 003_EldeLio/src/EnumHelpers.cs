/*
 * Extension that reads the first attribute of type T declared on an enum value's member, returning
 * null when none is found.
 */
using System;

namespace EldeLio.Configuration.Tests
{
    public static class EnumHelper
    {
        public static T GetAttributeOfType<T>(this Enum enumVal) where T:System.Attribute
        {
            var attributes = enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }
    }
}
