// Stand-in for Elnedor.Unity.Utilities.EnumHelper (outside helper library): stepping through the
// values of an enum.
using System;

namespace Elnedor.Unity.Utilities
{
    /// <summary>Helpers for enum values.</summary>
    public static class EnumHelper
    {
        /// <summary>The value declared after the given one, or the first value after the last.</summary>
        public static T CircularNext<T>(T value) where T : struct, Enum
        {
            var values = (T[])Enum.GetValues(typeof(T));
            var index = Array.IndexOf(values, value);
            return values[(index + 1) % values.Length];
        }
    }
}
