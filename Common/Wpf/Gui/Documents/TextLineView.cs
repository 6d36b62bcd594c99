using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Common.Documents;
using Common.Documents.Annotations;
using Common.Gui.Documents.TextLineViewDecorations;

namespace Common.Gui.Documents {

    /// <summary>
    /// Shows one line of a document pane. The text is split into pieces where an
    /// ITextBreakAnnotation value of the line annotation changes; subclasses colour the pieces
    /// and add decorations in UpdateVisualAnnotation, which runs whenever the annotation changes.
    /// </summary>
    public class TextLineView : Canvas {

        protected List<TextPieceView> textViews = new List<TextPieceView>();
        private readonly TextDocumentPane pane;
        private readonly TextLine line;
        private readonly TextBlock textBlock;
        private readonly List<UIElement> decorations = new List<UIElement>();
        private TextLineAnnotation annotation;

        public TextLineView(ReferenceMediator mediator, TextDocumentPane pane, TextLine line) {
            this.pane = pane;
            this.line = line;
            Height = pane.LineHeight;
            textBlock = new TextBlock {
                FontFamily = pane.Typeface.FontFamily,
                FontWeight = pane.Typeface.Weight,
                FontSize = pane.FontSize,
                LineHeight = pane.LineHeight,
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight
            };
            Children.Add(textBlock);
            Update();
        }

        internal TextLine Line {
            get { return line; }
        }

        internal TextLineAnnotation Annotation {
            set {
                if (!Equals(annotation, value)) {
                    annotation = value;
                    Update();
                }
            }
        }

        private void Update() {
            textBlock.Inlines.Clear();
            textViews.Clear();
            foreach (UIElement decoration in decorations) {
                Children.Remove(decoration);
            }
            decorations.Clear();
            string text = line.Text;
            int start = 0;
            for (int column = 1; column <= text.Length; column++) {
                if (column == text.Length || (annotation != null && column < annotation.Length
                        && !char.IsWhiteSpace(text[column]) && annotation.BreaksBefore(column))) {
                    var piece = new TextPieceView(start, text.Substring(start, column - start));
                    textViews.Add(piece);
                    textBlock.Inlines.Add(piece);
                    start = column;
                }
            }
            if (pane.ShowNewLines && line.EndsWithNewline) {
                textBlock.Inlines.Add(new Run("\u00B6") { Foreground = Brushes.Gray });
            }
            UpdateVisualAnnotation(annotation);
        }

        /// <summary>
        /// The annotation is null when the line has none.
        /// </summary>
        protected virtual void UpdateVisualAnnotation(TextLineAnnotation annotation) {
        }

        /// <summary>
        /// Draws the prototype along each run of characters that have a value under the key, at
        /// z among the text (0) and the other decorations of the line.
        /// </summary>
        protected void AddLineAnnotation(string key, int z, TextLineViewDecoration prototype) {
            if (annotation == null) {
                return;
            }
            int column = 0;
            while (column < annotation.Length) {
                if (annotation[column, key] == null) {
                    column++;
                    continue;
                }
                int start = column;
                while (column < annotation.Length && annotation[column, key] != null) {
                    column++;
                }
                UIElement element = prototype.CreateElement(start * pane.CharWidth, (column - start) * pane.CharWidth, pane.LineHeight);
                SetZIndex(element, z);
                Children.Add(element);
                decorations.Add(element);
            }
        }

    }

}
