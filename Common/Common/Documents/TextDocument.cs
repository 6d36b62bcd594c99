using System.Collections.Generic;
using Common.Documents.Tokens;

namespace Common.Documents {

    /// <summary>
    /// A text made of lines; subclasses decide how lines are built and how the text is tokenized.
    /// </summary>
    public class TextDocument {

        protected List<TextLine> lines = new List<TextLine>();

        public TextDocument() {
        }

        public TextDocument(TextDocument other) {
            lines = BuildTextLineList(other.TextSource);
        }

        public virtual TextDocument Clone() {
            return new TextDocument(this);
        }

        /// <summary>
        /// The whole text, lines joined by "\n".
        /// </summary>
        public string TextSource {
            get {
                var texts = new List<string>();
                foreach (TextLine line in lines) {
                    texts.Add(line.Text);
                }
                return string.Join("\n", texts);
            }
            set { lines = BuildTextLineList(value); }
        }

        protected virtual List<TextLine> BuildTextLineList(string text) {
            var result = new List<TextLine>();
            foreach (string s in SplitInLines(text)) {
                var line = new TextLine();
                line.Append(s);
                result.Add(line);
            }
            return result;
        }

        protected virtual AbstractTokenIterator CreateTokenIterator() {
            return null;
        }

        /// <summary>
        /// Splits at '\n', which is not kept; a text of n newlines gives n + 1 lines.
        /// </summary>
        protected List<string> SplitInLines(string text) {
            return new List<string>(text.Split('\n'));
        }

    }

}
