/*
 * Adds small helpers for lists, stacks, strings, XML readers and StringBuilder that other code
 * calls as if they were instance methods. Most of them rely on the behaviour of the underlying
 * .NET call, including its exceptions on empty or invalid input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Common {

    public static class ExtensionMethods {

        public static bool Empty<T>(this IEnumerable<T> items) {
            // Only one MoveNext is needed to decide, so no sequence is counted or walked to its
            // end. The using disposes the enumerator.
            using (var enumerator = items.GetEnumerator()) {
                return !enumerator.MoveNext();
            }
        }

        /// <summary>
        /// On an empty list the List indexer throws ArgumentOutOfRangeException. Last, RemoveFirst
        /// and RemoveLast behave the same way.
        /// </summary>
        public static T First<T>(this List<T> list) {
            return list[0];
        }

        public static T Last<T>(this List<T> list) {
            return list[list.Count - 1];
        }

        public static T RemoveFirst<T>(this List<T> list) {
            T item = list[0];
            // RemoveAt(0) shifts every later element down, so the cost grows with the length of
            // the list.
            list.RemoveAt(0);
            return item;
        }

        public static T RemoveLast<T>(this List<T> list) {
            T item = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return item;
        }

        public static void InsertFirst<T>(this List<T> list, T item) {
            list.Insert(0, item);
        }

        public static void InsertLast<T>(this List<T> list, T item) {
            list.Add(item);
        }

        /// <summary>
        /// The element pushed first, or the default when the stack is empty.
        /// </summary>
        public static T PeekBottom<T>(this Stack<T> stack) {
            T bottom = default(T);
            // A Stack enumerates from top to bottom, so the last item seen is the bottom one. The
            // whole stack is walked each time.
            foreach (T item in stack) {
                bottom = item;
            }
            return bottom;
        }

        /// <summary>
        /// "s" for any count but one.
        /// </summary>
        public static string PluralEnding(this string word, int count) {
            return count == 1 ? word : word + "s";
        }

        public static string RemoveTail(this string s, int n) {
            // For example, "hello".RemoveTail(2) gives "hel". An n greater than the length throws.
            return s.Substring(0, s.Length - n);
        }

        public static string RemoveHead(this string s, int n) {
            return s.Substring(n);
        }

        public static string NormalizeNewlines(this string s, string newline) {
            // "\r\n" is replaced first so that it becomes a single "\n" and not two. For example,
            // "a\r\nb\rc" with "\r\n" gives "a\r\nb\r\nc".
            return s.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", newline);
        }

        public static bool IsDouble(this string s) {
            double d;
            // Uses the invariant culture, so "1.5" is accepted and "1,5" is rejected on every
            // machine.
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        public static string GetAttributeWithDefault(this XmlReader reader, string name, string defaultValue) {
            return reader.GetAttribute(name) ?? defaultValue;
        }

        public static bool GetAttributeBoolean(this XmlReader reader, string name, bool defaultValue) {
            string value = reader.GetAttribute(name);
            // bool.Parse accepts "true" or "false" in any case and throws FormatException for
            // values such as "1" or "yes".
            return value == null ? defaultValue : bool.Parse(value);
        }

        public static bool EqualsAnyOf<T>(this T obj, params T[] values) {
            // Uses Array.IndexOf, so each value is matched through Equals.
            return Array.IndexOf(values, obj) >= 0;
        }

        public static bool EqualsIgnoreCase(this string s, string other) {
            return string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// How often what occurs in s, without overlaps.
        /// </summary>
        public static int InstancesOf(this string s, string what) {
            return Text.CountInstances(s, what);
        }

        /// <summary>
        /// Appends n spaces; nothing for n of zero or less.
        /// </summary>
        public static StringBuilder AppendSpaces(this StringBuilder sb, int n) {
            if (n > 0) {
                sb.Append(' ', n);
            }
            return sb;
        }

    }

}
