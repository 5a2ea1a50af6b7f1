// The studio framework's StringEnumExtension, written from its callers: enum values read back from
// data (XML, JSON, PlayerPrefs, drop-down captions) by name or number, and from an int.
using System;

namespace Common.Extensions
{
    public static class StringEnumExtension
    {
        /// <summary>
        /// The value named by text (a member name, or its number). Throws when text names none.
        /// </summary>
        public static T ToEnum<T>(this string text) where T : struct
        {
            return (T)Enum.Parse(typeof(T), text);
        }

        public static T ToEnum<T>(this int value) where T : struct
        {
            return (T)Enum.ToObject(typeof(T), value);
        }
    }
}
