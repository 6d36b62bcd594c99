namespace Common.Gui.Documents {

    /// <summary>
    /// Remembers what the previous text input did, so the next input can follow up on it: Set
    /// names what this input did, Check asks what the input before it did.
    /// </summary>
    public class Chord {

        private string previous;
        private string current;

        public void Set(string s) {
            current = s;
        }

        public bool Check(string s) {
            return previous == s;
        }

        /// <summary>
        /// At the start of each text input.
        /// </summary>
        internal void Next() {
            previous = current;
            current = null;
        }

        /// <summary>
        /// When the caret is moved otherwise than by typing.
        /// </summary>
        internal void Clear() {
            previous = null;
            current = null;
        }

    }

}
