/*
 * The logical "!" operator. The type check accepts only boolean operands and otherwise reports an
 * error. Evaluation negates a boolean value, and CreateContainingExpression wraps the operand in a
 * NotExpression.
 */
using System;
using System.Diagnostics.Contracts;
using Interpreter.State.Values;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Common.Documents;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
	internal class NotOperator : UnaryOperator
	{
		internal NotOperator()
			: base("!")
		{
		}

		/// <summary>
		/// A non-boolean operand yields null; TypeCheck rejects such operands before evaluation.
		/// </summary>
		internal override IValue Operate(EContext context, IValue operand)
		{
			if (operand.Type is BooleanType)
			{
				return PrimitiveValue.Create(BooleanType.Type, !(bool)operand.Value);
			}

			return null;
		}

		internal override IType TypeCheck(CContext context, IExpression operand)
		{
			if (operand.Type is BooleanType)
			{
				return operand.Type;
			}

			// The error interval runs from the operator to the end of the operand, so it covers
			// the whole "!" expression.
			context.AddEvent(new Error(ErrorId.NotCannotOperateOnNonBooleanOperand, new TextFileInterval(this.SourceInterval, operand.SourceInterval)));
			return Interpreter.Compilation.TypeChecking.ErrorPseudoType.Type;
		}

		public override int Precedens
		{
			get
			{
				return NOT_PRECEDENS;
			}
		}

		internal override IExpression CreateContainingExpression(IExpression operand)
		{
			return new NotExpression(this, operand);
		}

		internal override void ToSource(CSContext context)
		{
			context.Write("!");
		}
	}
}
