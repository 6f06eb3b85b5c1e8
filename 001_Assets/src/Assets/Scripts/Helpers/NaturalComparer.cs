/*
 * Compare splits both strings into runs of digits and of non-digits and compares them pair by
 * pair. Sort returns a sorted copy and leaves the input array unchanged; null gives null.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Orders names the way people read them: "Track 2" comes before "Track 10".
    /// </summary>
    public class NaturalComparer : IComparer<string>
    {
        private static readonly Regex Chunks = new Regex(@"\d+|\D+", RegexOptions.Compiled);

        public static string[] Sort(string[] items)
        {
            if (items == null)
            {
                return null;
            }
            var sorted = (string[])items.Clone();
            Array.Sort(sorted, new NaturalComparer());
            return sorted;
        }

        public int Compare(string x, string y)
        {
            if (x == y) return 0;
            // Null sorts before any string, and two nulls are equal by the line above.
            if (x == null) return -1;
            if (y == null) return 1;

            var left = Chunks.Matches(x);
            var right = Chunks.Matches(y);
            for (int i = 0; i < left.Count && i < right.Count; i++)
            {
                var a = left[i].Value;
                var b = right[i].Value;
                int result;
                if (char.IsDigit(a[0]) && char.IsDigit(b[0]))
                {
                    // Numbers are compared without parsing, so any length works: leading zeros are
                    // dropped, the shorter number is smaller, and equal lengths compare digit by
                    // digit.
                    var na = a.TrimStart('0');
                    var nb = b.TrimStart('0');
                    result = na.Length != nb.Length ? na.Length.CompareTo(nb.Length) : string.CompareOrdinal(na, nb);
                }
                else
                {
                    result = string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
                }
                if (result != 0)
                {
                    return result;
                }
            }
            var byCount = left.Count.CompareTo(right.Count);
            // When all common runs tie, the string with fewer runs comes first, then plain ordinal
            // order decides, so "7" and "007" still get a fixed order.
            return byCount != 0 ? byCount : string.CompareOrdinal(x, y);
        }
    }
}
