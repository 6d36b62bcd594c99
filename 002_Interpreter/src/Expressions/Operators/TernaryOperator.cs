/*
 * The "?:" operator, which carries the ternary precedence. Its three-operand factory builds a
 * TernaryExpression from the condition, the true operand and the false operand.
 */
using System;
using System.Diagnostics.Contracts;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.Compilation;
using Common;
using Common.Documents;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Compilation.Events;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
	internal class TernaryOperator : Operator
	{
		public TernaryOperator() : base("?:")
		{
		}

		public override int Precedens
		{
			get
			{
				return TERNARY_PRECEDENS;
			}
		}

		/// <summary>
		/// Operands are passed in the order condition, true branch, false branch, and
		/// TernaryExpression receives them in that order.
		/// </summary>
		internal virtual IExpression CreateContainingExpression(IExpression expressionOperand, IExpression trueOperand, IExpression falseOperand)
		{
			return new TernaryExpression(this, expressionOperand, trueOperand, falseOperand);
		}

		internal override void ToSource(CSContext context)
		{
			throw new NotImplementedException();
		}
	}
}
