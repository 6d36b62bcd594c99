/*
 * The three run states a process can be in.
 */
namespace Interpreter.Execution
{
	public enum ExecuteState
	{
		Stopped,
		Paused,
		Running
	}
}
