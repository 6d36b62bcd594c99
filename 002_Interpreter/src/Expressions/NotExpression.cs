/*
 * Unary expression pairing a NotOperator with one operand; its C# output is the operator
 * immediately followed by the operand, with no parentheses added.
 */
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.Expressions.Operators;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.Expressions
{
	internal class NotExpression : UnaryExpression
	{
		internal NotExpression(NotOperator notOperator, IExpression operand)
			: base(notOperator, operand)
		{

		}

		public override void ToSource(Interpreter.CSharp.CSContext context)
		{
			theOperator.ToSource(context);
			this.operand.ToSource(context);
		}
	}
}
