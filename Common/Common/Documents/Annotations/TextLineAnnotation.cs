using System.Collections.Generic;

namespace Common.Documents.Annotations {

    /// <summary>
    /// The annotation values of one line: under each key, one value per column.
    /// </summary>
    public class TextLineAnnotation {

        private readonly Dictionary<string, object[]> values = new Dictionary<string, object[]>();
        private readonly int length;

        public TextLineAnnotation(int length) {
            this.length = length;
        }

        /// <summary>
        /// The number of columns annotated: the length of the line when it was annotated.
        /// </summary>
        public int Length {
            get { return length; }
        }

        /// <summary>
        /// Null where the column has no value under the key.
        /// </summary>
        public object this[int column, string key] {
            get {
                object[] columns;
                if (column < 0 || column >= length || !values.TryGetValue(key, out columns)) {
                    return null;
                }
                return columns[column];
            }
        }

        public void Set(int column, string key, object value) {
            object[] columns;
            if (!values.TryGetValue(key, out columns)) {
                columns = new object[length];
                values[key] = columns;
            }
            columns[column] = value;
        }

        /// <summary>
        /// True when an ITextBreakAnnotation value under some key differs between the column
        /// and the one before it.
        /// </summary>
        public bool BreaksBefore(int column) {
            foreach (object[] columns in values.Values) {
                object before = columns[column - 1];
                object value = columns[column];
                if ((before is ITextBreakAnnotation || value is ITextBreakAnnotation) && !Equals(before, value)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Equal when both hold equal values under the same keys at every column.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as TextLineAnnotation;
            if (other == null || other.length != length || other.values.Count != values.Count) {
                return false;
            }
            foreach (KeyValuePair<string, object[]> pair in values) {
                object[] columns;
                if (!other.values.TryGetValue(pair.Key, out columns)) {
                    return false;
                }
                for (int i = 0; i < length; i++) {
                    if (!Equals(pair.Value[i], columns[i])) {
                        return false;
                    }
                }
            }
            return true;
        }

        public override int GetHashCode() {
            return length;
        }

    }

}
