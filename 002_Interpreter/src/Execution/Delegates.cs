/*
 * Callback signatures for an evaluated expression value, for pause changes, and for runtime
 * errors.
 */
namespace Interpreter.Execution
{
	using Interpreter.State.Values;

	internal delegate void ExpressionEvaluatedHandler( EContext context, IValue value );

	public delegate void PausedListener( bool paused );

	public delegate void RuntimeErrorListener( RuntimeError error );
}
