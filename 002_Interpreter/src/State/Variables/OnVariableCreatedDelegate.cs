/*
 * Callback run after a variable has been created during execution.
 */
namespace Interpreter.State.Variables
{
	using Interpreter.Execution;

	internal delegate void OnVariableCreatedDelegate( EContext context, Variable variable );
}
