using System.Windows.Documents;
using System.Windows.Media;

namespace Common.Gui.Documents {

    /// <summary>
    /// A piece of the text of a line, drawn in one brush.
    /// </summary>
    public class TextPieceView : Run {

        public TextPieceView(int column, string text)
            : base(text) {
            Column = column;
        }

        /// <summary>
        /// The column of the first character of the piece.
        /// </summary>
        public int Column { get; private set; }

        public Brush NormalBrush {
            get { return Foreground; }
            set { Foreground = value; }
        }

    }

}
