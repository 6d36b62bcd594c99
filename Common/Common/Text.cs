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

    }

}
