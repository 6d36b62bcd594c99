using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Common.Gui.Documents.TextLineViewDecorations {

    /// <summary>
    /// A line under a run of characters.
    /// </summary>
    public class TextLineUnderlineDecoration : TextLineViewDecoration {

        private readonly Brush brush;
        private readonly double thickness;

        public TextLineUnderlineDecoration(double leftMargin, double rightMargin, Brush brush, double thickness)
            : base(leftMargin, rightMargin) {
            this.brush = brush;
            this.thickness = thickness;
        }

        protected override Shape CreateShape(double width, double height) {
            var rectangle = new Rectangle { Width = width, Height = thickness, Fill = brush };
            Canvas.SetTop(rectangle, height - thickness);
            return rectangle;
        }

    }

}
