using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Common.Documents;

namespace Common.Gui.Documents {

    /// <summary>
    /// The numbers of the lines of a document pane, counted from 1, beside the pane.
    /// </summary>
    public class TextDocumentLineNumberPanel : FrameworkElement {

        private readonly ReferenceMediator mediator;
        private double offset;

        public TextDocumentLineNumberPanel(ReferenceMediator mediator) {
            this.mediator = mediator;
            ClipToBounds = true;
        }

        /// <summary>
        /// How far the pane is scrolled down.
        /// </summary>
        internal double Offset {
            set {
                offset = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Room for the largest number, and one character on each side.
        /// </summary>
        internal double PanelWidth {
            get {
                int digits = mediator.Get<TextDocument>().Count.ToString().Length;
                return (digits + 2) * mediator.Get<TextDocumentPane>().CharWidth;
            }
        }

        protected override void OnRender(DrawingContext drawingContext) {
            TextDocumentPane pane = mediator.Get<TextDocumentPane>();
            int count = mediator.Get<TextDocument>().Count;
            drawingContext.DrawRectangle(Brushes.WhiteSmoke, null, new Rect(RenderSize));
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            int last = Math.Min(count - 1, (int)((offset + ActualHeight) / pane.LineHeight));
            for (int line = Math.Max(0, (int)(offset / pane.LineHeight)); line <= last; line++) {
                var text = new FormattedText((line + 1).ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                    pane.Typeface, TextDocumentPane.FONT_SIZE, Brushes.Gray, pixelsPerDip);
                drawingContext.DrawText(text, new Point(ActualWidth - text.Width - pane.CharWidth, line * pane.LineHeight - offset));
            }
        }

    }

}
