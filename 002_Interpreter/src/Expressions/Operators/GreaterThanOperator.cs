/*
 * The ">" comparison operator. Its type check is shared with the less-than form through
 * TypeCheckGreaterLess, and evaluation defers to CompareOperator.IsGreaterThan with the operator's
 * Context. It reports its own precedence and writes ">" when source is produced.
 */
using System.Diagnostics.Contracts;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.State.Values;
using Interpreter.State.Types;
using Common.Documents;
using Interpreter.State.Variables;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
	internal class GreaterThanOperator : CompareOperator
	{
		internal GreaterThanOperator() : base(">")
		{
		}

		internal override Interpreter.State.Types.IType TypeCheck(Interpreter.Compilation.CContext context, IExpression leftExpression, IExpression rightExpression)
		{
			return TypeCheckGreaterLess(context, leftExpression, rightExpression);
		}

		/// <summary>
		/// The base class supplies the two operands; this method only chooses the greater-than
		/// test.
		/// </summary>
		protected override bool Compare(IValue leftOperand, IValue rightOperand)
		{
			return CompareOperator.IsGreaterThan(Context, leftOperand, rightOperand);
		}

		public override int Precedens
		{
			get
			{
				return GREATER_THAN_PRECEDENS;
			}
		}

		internal override void ToSource(CSContext context)
		{
			context.Write(">");
		}
	}
}
