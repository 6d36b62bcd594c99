/*
 * A type that can create a variable of itself at run time, compare itself with another type, and
 * write its C# form.
 */
namespace Interpreter.State.Types
{
	using Interpreter.CSharp;
	using Interpreter.Execution;
	using Interpreter.State.Variables;
	using Interpreter.State.Values;

	internal interface IType
	{
		Variable New( EContext context );
		bool Equals( IType other );

		string Text { get; }

		void ToSource( CSContext context );
	}
}
