/*
 * A completion entry whose Text is the fixed string given to the constructor; everything else
 * comes from AbstractTextCompletionEntry.
 */
namespace Common.Gui.Documents.TextCompletion {

    public class SimpleTextCompletionEntry : AbstractTextCompletionEntry {

        private readonly string text;

        public SimpleTextCompletionEntry(string text) {
            this.text = text;
        }

        public override string Text {
            get { return text; }
        }

    }

}
