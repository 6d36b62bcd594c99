/*
 * Implements the >= comparison. Type checking uses the base class's shared greater/less rule,
 * evaluation defers to CompareOperator.IsGreaterThanOrEqual with this operator's Context, and C#
 * output writes the same symbol.
 */
using Interpreter.Compilation;
using Interpreter.CSharp;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.Expressions.Operators
{
	class GreaterThanOrEqualOperator : CompareOperator
	{
		internal GreaterThanOrEqualOperator() : base(">=")
		{
		}

		internal override IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression)
		{
			return this.TypeCheckGreaterLess(context, leftExpression, rightExpression);
		}

		protected override bool Compare(IValue leftOperand, IValue rightOperand)
		{
			return CompareOperator.IsGreaterThanOrEqual(this.Context, leftOperand, rightOperand);
		}

		#region IOperator Members

		/// <summary>
		/// Taken from the shared GREATER_THAN_OR_EQUAL_PRECEDENS constant, which sets how this
		/// operator groups against the others.
		/// </summary>
		public override int Precedens
		{
			get { return GREATER_THAN_OR_EQUAL_PRECEDENS; }
		}

		#endregion

		internal override void ToSource(CSContext context)
		{
			context.Write(">=");
		}
	}
}
