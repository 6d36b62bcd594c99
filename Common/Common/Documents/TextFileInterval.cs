namespace Common.Documents {

    /// <summary>
    /// An interval in a file. Without an interval it names only the file and is empty.
    /// </summary>
    public class TextFileInterval {

        private readonly string path;
        private readonly TextInterval interval;

        public TextFileInterval(string path)
            : this(path, (TextInterval)null) {
        }

        public TextFileInterval(string path, TextInterval interval) {
            this.path = path;
            this.interval = interval;
        }

        public TextFileInterval(string path, TextLocation start, TextLocation end)
            : this(path, new TextInterval(start, end)) {
        }

        /// <summary>
        /// From the start of first to the end of last; either may be null, and then the other
        /// one alone is taken.
        /// </summary>
        public TextFileInterval(TextFileInterval first, TextFileInterval last) {
            if (first == null || first.IsEmpty) {
                first = last;
            }
            if (last == null || last.IsEmpty) {
                last = first;
            }
            if (first != null) {
                path = first.Path;
                if (!first.IsEmpty) {
                    interval = new TextInterval(first.Start, last.End);
                }
            }
        }

        public string Path {
            get { return path; }
        }

        public TextLocation Start {
            get { return interval != null ? interval.Start : null; }
        }

        public TextLocation End {
            get { return interval != null ? interval.End : null; }
        }

        public bool IsEmpty {
            get { return interval == null || interval.Start == null; }
        }

        public override string ToString() {
            return (path ?? "") + (IsEmpty ? "" : interval.ToString());
        }

    }

}
