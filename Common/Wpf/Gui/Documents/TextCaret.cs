using Common.Documents;

namespace Common.Gui.Documents {

    /// <summary>
    /// The place in a document where typing goes.
    /// </summary>
    public class TextCaret {

        private readonly TextDocument document;
        private TextLocation location = new TextLocation(0, 0);

        internal TextCaret(TextDocument document) {
            this.document = document;
        }

        /// <summary>
        /// Raised when the location changes.
        /// </summary>
        public event SenderlessEventHandler Moved;

        /// <summary>
        /// A location set outside the document is moved inside it.
        /// </summary>
        public TextLocation Location {
            get { return location; }
            set {
                TextLocation newLocation = document.Clamp(value);
                if (newLocation != location) {
                    location = newLocation;
                    if (Moved != null) {
                        Moved();
                    }
                }
            }
        }

    }

}
