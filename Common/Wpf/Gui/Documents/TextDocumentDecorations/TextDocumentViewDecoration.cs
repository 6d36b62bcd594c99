using System.Windows;

namespace Common.Gui.Documents.TextDocumentDecorations {

    /// <summary>
    /// A drawing over a document pane, made for an annotation of the whole document. Z places it
    /// among the lines, which lie at TextDocumentPane.TEXT_BASE_Z.
    /// </summary>
    public abstract class TextDocumentViewDecoration {

        public int Z { get; set; }

        /// <summary>
        /// The element to add to a pane whose characters are charWidth wide and whose lines are
        /// lineHeight high, placed on it.
        /// </summary>
        public abstract UIElement CreateElement(double charWidth, double lineHeight);

    }

}
