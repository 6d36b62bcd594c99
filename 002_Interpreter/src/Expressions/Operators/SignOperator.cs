/*
 * Unary "+" and "-" operators, selected by a flag fixed at construction. The type check admits
 * only SymmetricalType operands and reports an error for any other operand. Evaluation negates the
 * value in its own type or returns the operand unchanged. CreateContainingExpression wraps the
 * operand in a SignExpression.
 */
using System;
using System.Diagnostics.Contracts;
using Interpreter.Execution;
using Interpreter.State.Values;
using Interpreter.Compilation;
using Interpreter.State.Types;
using Interpreter.Compilation.Events;
using Common.Documents;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
	internal class SignOperator : UnaryOperator
	{
		/// <summary>
		/// True for "+" and false for "-". It picks the operator text given to the base class, the
		/// branch taken in Operate and the text written by ToSource.
		/// </summary>
		private bool positiveSign;

		internal SignOperator(bool positiveSign)
			: base(positiveSign ? "+" : "-")
		{
			this.positiveSign = positiveSign;
		}

		/// <summary>
		/// Unary plus returns the operand unchanged for any type. Minus handles the signed types
		/// that TypeCheck lets through and returns null for anything else. In an unchecked context,
		/// negating int.MinValue gives int.MinValue.
		/// </summary>
		internal override IValue Operate(EContext context, IValue operand)
		{
			if (!this.positiveSign)
			{
				if (operand.Type is ByteType)
				{
					// Byte values are read as sbyte. The negation is done in int and cast back, so
					// -(-128) gives 128, which wraps to -128.
					return PrimitiveValue.Create(ByteType.Type, (sbyte)-(sbyte)operand.Value);
				}
				else if (operand.Type is ShortType)
				{
					// The same narrowing applies to short: negating -32768 gives 32768, which
					// wraps back to -32768.
					return PrimitiveValue.Create(ShortType.Type, (short)-(short)operand.Value);
				}
				else if (operand.Type is IntegerType)
				{
					return PrimitiveValue.Create(IntegerType.Type, -(int)operand.Value);
				}
				else if (operand.Type is LongType)
				{
					return PrimitiveValue.Create(LongType.Type, -(long)operand.Value);
				}
				else if (operand.Type is FloatType)
				{
					return PrimitiveValue.Create(FloatType.Type, -(float)operand.Value);
				}
				else if (operand.Type is DoubleType)
				{
					return PrimitiveValue.Create(DoubleType.Type, -(double)operand.Value);
				}
				else if (operand.Type is DecimalType)
				{
					return PrimitiveValue.Create(DecimalType.Type, -(decimal)operand.Value);
				}
				else
				{
					return null;
				}
			}
			else
			{
				return operand;
			}
		}

		/// <summary>
		/// The error interval spans from the sign to the end of the operand.
		/// </summary>
		internal override IType TypeCheck(CContext context, IExpression operand)
		{
			if (operand.Type is SymmetricalType)
			{
				return operand.Type;
			}
			else
			{
				context.AddEvent(new Error(ErrorId.SignCannotOperateOnOperand, new TextFileInterval(this.SourceInterval, operand.SourceInterval)));
				return Interpreter.Compilation.TypeChecking.ErrorPseudoType.Type;
			}
		}

		public override int Precedens
		{
			get
			{
				return PLUS_MINUS_SIGN_PRECEDENS;
			}
		}

		internal override IExpression CreateContainingExpression(IExpression operand)
		{
			return new SignExpression(this, operand);
		}
		internal override void ToSource(CSContext context)
		{
			if (positiveSign)
				context.Write("+");
			else
				context.Write("-");
		}
	}
}
