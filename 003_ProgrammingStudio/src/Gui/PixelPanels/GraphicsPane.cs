/*
 * Declares delegate signatures for key-down, key-up and pixel-click events, carrying a character
 * or pixel coordinates.
 */
namespace ProgrammingStudio.Gui.PixelPanels
{

    internal delegate void KeyDownHandler(object source, char c);

    internal delegate void KeyUpHandler(object source, char c);

    internal delegate void PixelClickedHandler(object source, int pixelX, int pixelY);
}
