using System.Text;

namespace Common.Documents {

    /// <summary>
    /// One line of a TextDocument.
    /// </summary>
    public class TextLine {

        protected readonly StringBuilder text = new StringBuilder();

        public TextLine() {
        }

        public TextLine(TextLine other) {
            text.Append(other.text);
        }

        /// <summary>
        /// Subclasses make lines of their own kind here.
        /// </summary>
        protected virtual TextLine CreateTextLine() {
            return new TextLine();
        }

        public void Append(string s) {
            text.Append(s);
        }

        public void Append(char c) {
            text.Append(c);
        }

        public string Text {
            get { return text.ToString(); }
        }

        public override string ToString() {
            return Text;
        }

    }

}
