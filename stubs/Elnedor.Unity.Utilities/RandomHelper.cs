// Stand-in for Elnedor.Unity.Utilities.RandomHelper (outside helper library): random numbers,
// flags, index lists and strings.
using System.Collections.Generic;
using System.Text;

namespace Elnedor.Unity.Utilities
{
    /// <summary>Random values from one shared source.</summary>
    public static class RandomHelper
    {
        private const string Letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string Digits = "0123456789";

        private static readonly System.Random random = new System.Random();

        /// <summary>A whole number from min up to but not including max (min when max is not above it).</summary>
        public static int Number(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }

        /// <summary>A whole number from min up to but not including max (min when max is not above it).</summary>
        public static int Next(int min, int max)
        {
            return Number(min, max);
        }

        /// <summary>True or false, each half of the time.</summary>
        public static bool Bool()
        {
            return random.Next(2) == 1;
        }

        /// <summary>
        /// The given count of different whole numbers from min up to but not including max, in
        /// random order (all of them when the count is larger than the range).
        /// </summary>
        public static List<int> List(int min, int max, int count)
        {
            var all = new List<int>();
            for (var i = min; i < max; i++) all.Add(i);
            var picked = new List<int>();
            while (picked.Count < count && all.Count > 0)
            {
                var index = random.Next(all.Count);
                picked.Add(all[index]);
                all.RemoveAt(index);
            }
            return picked;
        }

        /// <summary>A random string of the given length, of letters, and of digits too when asked.</summary>
        public static string String(int length, bool digits)
        {
            var characters = digits ? Letters + Digits : Letters;
            var builder = new StringBuilder(length);
            for (var i = 0; i < length; i++) builder.Append(characters[random.Next(characters.Length)]);
            return builder.ToString();
        }

        /// <summary>An element of the list at random (the default value when it is empty).</summary>
        internal static T Pick<T>(IList<T> list)
        {
            return list.Count == 0 ? default(T) : list[random.Next(list.Count)];
        }
    }
}
