namespace Common {

    /// <summary>
    /// A rectangle on a grid of whole cells, such as the columns and lines of a text.
    /// </summary>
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
            return "(" + X + "," + Y + " " + Width + "x" + Height + ")";
        }

    }

}
