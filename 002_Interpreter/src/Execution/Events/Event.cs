/*
 * The kinds of input event: key down, key up and mouse click.
 */
namespace Interpreter.Execution.Events
{
	public enum Event
	{
		KeyDown,
		KeyUp,
		MouseClick
	}
}
