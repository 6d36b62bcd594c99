using Common.Documents;

namespace Common.Gui.Documents {

    /// <summary>
    /// The marked text of a pane, from Start to End, both included.
    /// </summary>
    public class MarkedArea {

        public TextLocation Start { get; private set; }

        public TextLocation End { get; private set; }

        public bool IsValid {
            get { return Start != null; }
        }

        public bool IsSingleLine {
            get { return IsValid && Start.Line == End.Line; }
        }

        internal void Set(TextLocation start, TextLocation end) {
            Start = start;
            End = end;
        }

        internal void Clear() {
            Start = null;
            End = null;
        }

    }

}
