/*
 * Builds a filled, outlined WPF Rectangle for a region counted in character columns and lines.
 * CreateElement turns it into pixels with the character width and line height the pane passes in.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Common.Gui.Documents.TextDocumentDecorations {

    /// <summary>
    /// A rectangle around an area of columns and lines.
    /// </summary>
    public class TextRectangleDecoration : TextDocumentViewDecoration {

        private readonly IntegerRectangle area;
        private readonly Brush fill;
        private readonly Brush stroke;

        public TextRectangleDecoration(IntegerRectangle area, Brush fill, Brush stroke) {
            this.area = area;
            this.fill = fill;
            this.stroke = stroke;
        }

        /// <summary>
        /// Example: area (2, 3, 4, 1) with charWidth 7 and lineHeight 16 gives a 28 by 16 rectangle
        /// at left 14, top 48. ShowAnnotation then adds the pane's margins to these positions.
        /// </summary>
        public override UIElement CreateElement(double charWidth, double lineHeight) {
            var rectangle = new Rectangle {
                Width = area.Width * charWidth,
                Height = area.Height * lineHeight,
                Fill = fill,
                Stroke = stroke,
                StrokeThickness = 1
            };
            Canvas.SetLeft(rectangle, area.X * charWidth);
            Canvas.SetTop(rectangle, area.Y * lineHeight);
            return rectangle;
        }

    }

}
