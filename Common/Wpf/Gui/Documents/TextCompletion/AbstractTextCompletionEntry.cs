using Common.Documents;

namespace Common.Gui.Documents.TextCompletion {

    /// <summary>
    /// A text offered to complete the word before the caret. Header is what the list shows, Text
    /// what replaces the word.
    /// </summary>
    public abstract class AbstractTextCompletionEntry {

        public virtual string Header {
            get { return Text; }
        }

        public abstract string Text { get; }

        /// <summary>
        /// Where the caret goes, counted from the start of the text: the line within it, and the
        /// column within that line. The end of the text by default.
        /// </summary>
        protected virtual TextLocation CaretOffset {
            get {
                string text = Text;
                int newline = text.LastIndexOf('\n');
                int lines = text.Split('\n').Length - 1;
                return new TextLocation(text.Length - newline - 1, lines);
            }
        }

        internal TextLocation CaretOffsetInText {
            get { return CaretOffset; }
        }

    }

}
