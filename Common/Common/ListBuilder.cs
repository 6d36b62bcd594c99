/*
 * Gathers strings in the order they are added and joins them with one separator only when Text is
 * read. Every read of Text or ToString builds the string anew, and no items give an empty string.
 */
using System.Collections.Generic;

namespace Common {

    /// <summary>
    /// Joins items with a separator.
    /// </summary>
    public class ListBuilder {

        private readonly List<string> items = new List<string>();
        private readonly string separator;

        public ListBuilder(string separator) {
            this.separator = separator;
        }

        public void Add(string item) {
            items.Add(item);
        }

        public string Text {
            get { return string.Join(separator, items); }
        }

        public override string ToString() {
            return Text;
        }

    }

}
