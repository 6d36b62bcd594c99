using Common.Documents;

namespace Common.Gui.Documents.TextCompletion {

    /// <summary>
    /// A piece of program shown under a header of its own, with the caret put at a given column
    /// and line within it.
    /// </summary>
    public class StructureTextCompletionEntry : AbstractTextCompletionEntry {

        private readonly string header;
        private readonly string text;
        private readonly TextLocation caretOffset;

        public StructureTextCompletionEntry(string header, string text, int column, int line) {
            this.header = header;
            this.text = text;
            caretOffset = new TextLocation(column, line);
        }

        public override string Header {
            get { return header; }
        }

        public override string Text {
            get { return text; }
        }

        protected override TextLocation CaretOffset {
            get { return caretOffset; }
        }

    }

}
