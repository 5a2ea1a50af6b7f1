// The studio framework's enum helpers, written from their callers: flag tests on [Flags] enums
// (LevelType, CullGroup, ELayout) and an enum's number (Status).
using System;

namespace Common.Extensions
{
    public static class EnumExtension
    {
        /// <summary>
        /// Whether every bit of flag is set in value (LevelType.Training.Has(type): type is one of
        /// the training types).
        /// </summary>
        public static bool Has(this Enum value, Enum flag)
        {
            return value.HasFlag(flag);
        }

        public static bool Is(this Enum value, Enum other)
        {
            return value.Equals(other);
        }

        public static int ToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }
    }
}
