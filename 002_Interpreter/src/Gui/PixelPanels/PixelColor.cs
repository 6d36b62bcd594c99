/*
 * Immutable red, green and blue channels, each stored as a byte.
 */
namespace Interpreter.Gui.PixelPanels
{
    public class PixelColor
    {
        byte red, green, blue;

        public PixelColor(int red, int green, int blue)
        {
            // The cast keeps the low eight bits, so with the default unchecked arithmetic, 256
            // becomes 0 and 300 becomes 44.
            this.red = (byte)red;
            this.green = (byte)green;
            this.blue = (byte)blue;
        }

        public byte Red
        {
            get { return red; }
        }

        public byte Green
        {
            get { return green; }
        }

        public byte Blue
        {
            get { return blue; }
        }
    }
}
