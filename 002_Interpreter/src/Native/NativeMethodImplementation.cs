/*
 * A native method that takes evaluated parameters and returns its result at once.
 */
namespace Interpreter.Native
{
	using Interpreter.Execution;
	using Interpreter.State.Types;
	using Interpreter.State.Values;
	using System.Collections.Generic;

	internal interface NativeMethodImplementation
	{
		IValue InvokeImmediately( EContext context, List<IValue> parameters );
	}
}
