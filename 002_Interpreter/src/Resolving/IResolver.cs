/*
 * A deferred lookup that runs against the whole process once parsing is done.
 */
namespace Interpreter.Resolving
{
	using Interpreter.Compilation;
	using Interpreter.Execution;

	internal interface IResolver
	{
		void Resolve( Process process, CContext context );
	}
}
