using System;
using System.Text;

namespace Common {

    public static class Text {

        /// <summary>
        /// The string repeated count times; empty for a count of zero or less.
        /// </summary>
        public static string CreateSequence(string s, int count) {
            var sb = new StringBuilder();
            for (int i = 0; i < count; i++) {
                sb.Append(s);
            }
            return sb.ToString();
        }

        public static string CreateSpaces(int count) {
            return CreateSequence(" ", count);
        }

        /// <summary>
        /// How often what occurs in text, without overlaps; 0 for an empty what.
        /// </summary>
        public static int CountInstances(string text, string what) {
            int count = 0;
            if (what.Length == 0) {
                return 0;
            }
            for (int i = text.IndexOf(what, StringComparison.Ordinal); i >= 0; i = text.IndexOf(what, i + what.Length, StringComparison.Ordinal)) {
                count++;
            }
            return count;
        }

    }

}
