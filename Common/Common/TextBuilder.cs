/*
 * Wraps a StringBuilder that writes objects and a fixed newline string, which is "\n" unless
 * another is given, whatever the platform's newline is. Text and ToString return everything
 * written since creation or the last Clear.
 */
using System.Text;

namespace Common {

    /// <summary>
    /// Collects text line by line, with a fixed newline.
    /// </summary>
    public class TextBuilder {

        private readonly StringBuilder builder = new StringBuilder();
        private readonly string newline;

        public TextBuilder()
            : this("\n") {
        }

        public TextBuilder(string newline) {
            this.newline = newline;
        }

        /// <summary>
        /// Appends the object's string form; a null object appends nothing.
        /// </summary>
        public void Write(object o) {
            builder.Append(o);
        }

        public void WriteLine() {
            builder.Append(newline);
        }

        public void WriteLine(object o) {
            builder.Append(o);
            builder.Append(newline);
        }

        public void Clear() {
            builder.Clear();
        }

        public string Text {
            get { return builder.ToString(); }
        }

        public override string ToString() {
            return Text;
        }

    }

}
