using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Common.Gui.Documents.TextLineViewDecorations {

    /// <summary>
    /// A shape along a run of characters of a line; TextLineView makes one for each run of an
    /// annotation. The margins widen it to the left and to the right.
    /// </summary>
    public abstract class TextLineViewDecoration {

        private readonly double leftMargin;
        private readonly double rightMargin;

        protected TextLineViewDecoration(double leftMargin, double rightMargin) {
            this.leftMargin = leftMargin;
            this.rightMargin = rightMargin;
        }

        /// <summary>
        /// The shape over the run from x, width wide, in a line height high.
        /// </summary>
        public UIElement CreateElement(double x, double width, double height) {
            Shape shape = CreateShape(width + leftMargin + rightMargin, height);
            Canvas.SetLeft(shape, x - leftMargin);
            return shape;
        }

        /// <summary>
        /// The shape, with its top set, for a run width wide in a line height high.
        /// </summary>
        protected abstract Shape CreateShape(double width, double height);

    }

}
