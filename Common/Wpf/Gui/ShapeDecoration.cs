using System.Windows.Controls;
using System.Windows.Shapes;

namespace Common.Gui {

    /// <summary>
    /// A shape placed on a canvas at X and Y, stacked by Z.
    /// </summary>
    public class ShapeDecoration {

        protected Shape shape;
        private double x;
        private double y;
        private int z;

        public Shape Shape {
            get { return shape; }
            set {
                shape = value;
                X = x;
                Y = y;
                Z = z;
            }
        }

        public double X {
            get { return x; }
            set {
                x = value;
                if (shape != null) {
                    Canvas.SetLeft(shape, value);
                }
            }
        }

        public double Y {
            get { return y; }
            set {
                y = value;
                if (shape != null) {
                    Canvas.SetTop(shape, value);
                }
            }
        }

        public int Z {
            get { return z; }
            set {
                z = value;
                if (shape != null) {
                    Panel.SetZIndex(shape, value);
                }
            }
        }

        public void AddTo(Canvas canvas) {
            canvas.Children.Add(shape);
        }

        public void RemoveFrom(Canvas canvas) {
            canvas.Children.Remove(shape);
        }

    }

}
