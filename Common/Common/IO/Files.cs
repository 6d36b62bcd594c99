using System;

namespace Common.IO {

    /// <summary>
    /// Path comparisons as on Windows: case does not matter, '\' and '/' both separate.
    /// </summary>
    public static class Files {

        public static bool PathEquals(string a, string b) {
            if (a == null || b == null) {
                return false;
            }
            return string.Equals(TrimSeparators(a), TrimSeparators(b), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether path lies below parent; a path is not a sub path of itself.
        /// </summary>
        public static bool SubPathOf(string parent, string path) {
            if (parent == null || path == null) {
                return false;
            }
            parent = TrimSeparators(parent);
            return path.Length > parent.Length
                && IsSeparator(path[parent.Length])
                && path.StartsWith(parent, StringComparison.OrdinalIgnoreCase);
        }

        private static string TrimSeparators(string path) {
            return path.TrimEnd('\\', '/');
        }

        private static bool IsSeparator(char c) {
            return c == '\\' || c == '/';
        }

    }

}
