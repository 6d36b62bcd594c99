/*
 * Receives open, close and title-change calls for a single panel.
 */
namespace Interpreter.Gui.V3Panels
{
	public interface IV3PanelListener
	{
		void OnOpen( int width, int height );
		void OnClose();
		void OnTitleChanged( string title );
	}
}
