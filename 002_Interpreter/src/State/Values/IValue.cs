/*
 * A runtime value with its raw object and type, and a way to write its C# form.
 */
namespace Interpreter.State.Values
{
	using Interpreter.CSharp;
	using Interpreter.State.Types;

	internal interface IValue
	{
		object Value { get; }
		IType Type { get; }
		void ToSource( CSContext context );
	}
}
