using System.Windows.Media;
using System.Windows.Shapes;

namespace Common.Gui.Documents.TextLineViewDecorations {

    /// <summary>
    /// A box behind or around a run of characters: filled, outlined, or both.
    /// </summary>
    public class TextLineBackgroundDecoration : TextLineViewDecoration {

        private readonly Brush fill;
        private readonly Brush stroke;

        public TextLineBackgroundDecoration(double leftMargin, double rightMargin, Brush fill)
            : this(leftMargin, rightMargin, fill, null) {
        }

        public TextLineBackgroundDecoration(double leftMargin, double rightMargin, Brush fill, Brush stroke)
            : base(leftMargin, rightMargin) {
            this.fill = fill;
            this.stroke = stroke;
        }

        protected override Shape CreateShape(double width, double height) {
            return new Rectangle {
                Width = width,
                Height = height,
                Fill = fill,
                Stroke = stroke,
                StrokeThickness = stroke != null ? 1 : 0
            };
        }

    }

}
