/*
 * Receives drawing and window calls for pixel panels, each keyed by the panel's id, with colours
 * given as PixelColor.
 */
namespace Interpreter.Gui.PixelPanels
{
	public interface IPixelPanelListener
	{
		void OnOpen( long id, int width, int height );
		void OnClose( long id );
		void OnTitleChanged( long id, string title );
		void OnFlipY( long id );
		void OnClear( long id, PixelColor color );
		void OnDrawPixel( long id, int x, int y, PixelColor color );
		void OnDrawLine( long id, int x0, int y0, int x1, int y1, PixelColor color );
		void OnDrawRectangle( long id, int x, int y, int width, int height, PixelColor color );
		void OnFillRectangle( long id, int x, int y, int width, int height, PixelColor color );
		void OnUpdate( long id );
	}
}
