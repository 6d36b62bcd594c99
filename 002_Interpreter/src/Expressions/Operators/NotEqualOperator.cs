/*
 * Implements != as the negation of run-time equality; at type-check time it accepts the same
 * operand types as equality, and it writes "!=" when emitting C#.
 */
using Interpreter.Compilation;
using Interpreter.CSharp;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.Expressions.Operators
{
	internal class NotEqualOperator : CompareOperator
	{
		internal NotEqualOperator()
			: base("!=")
		{
		}

		internal override IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression)
		{
			return TypeCheckEquals(context, leftExpression, rightExpression);
		}

		protected override bool Compare(IValue leftOperand, IValue rightOperand)
		{
			// A pair IsEqual cannot handle still throws here rather than yielding true.
			return !IsEqual(Context, leftOperand, rightOperand);
		}
		
		public override int Precedens
		{
			get
			{
				return NOT_EQUAL_PRECEDENS;
			}
		}

		internal override void ToSource(CSContext context)
		{
			context.Write("!=");
		}
	}
}
