/*
 * Holds a rectangle of whole numbers, a position X, Y and a size Width, Height, set once by the
 * constructor; ToString prints them as "(x, y, width, height)".
 */
namespace Common {

    public class IntegerRectangle {

        public IntegerRectangle(int x, int y, int width, int height) {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public override string ToString() {
            return "(" + X + ", " + Y + ", " + Width + ", " + Height + ")";
        }

    }

}
