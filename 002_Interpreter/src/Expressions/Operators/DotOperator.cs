/*
 * Operator for "." that only serves the parser: it supplies its precedence and its C# text, and
 * wraps its two operands in a DotExpression.
 */
using System;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State.Values;
using Interpreter.State.Types;

namespace Interpreter.Expressions.Operators
{
	internal class DotOperator : BinaryOperator
	{
		internal DotOperator()
			: base(".")
		{

		}

		public override int Precedens
		{
			get { return DOT_PRECEDENS; }
		}

		/// <summary>
		/// Evaluation and type checking go through the DotExpression built by
		/// CreateContainingExpression, not through the operator; calling either method directly
		/// throws NotSupportedException.
		/// </summary>
		internal override IValue Operate(EContext context, IValue leftOperand, IValue rightOperand)
		{
			throw new NotSupportedException();
		}

		internal override IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression)
		{
			throw new NotSupportedException();
		}

		internal override IExpression CreateContainingExpression(IExpression leftOperand, IExpression rightOperand, Compilation.CContext context)
		{
			return new DotExpression(this, leftOperand, rightOperand);
		}

        internal override void ToSource(Interpreter.CSharp.CSContext context)
        {
            context.Write(".");
        }
	}
}
