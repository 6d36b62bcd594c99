/*
 * Warning kinds, numbered from 1, so 0 is no member.
 */
namespace Interpreter.Compilation.Events
{
	public enum WarningId
	{
		EmptyStatement = 1,
	}
}
