/*
 * Implements % for numeric types. Both boxed operands are unboxed to the host type of the given
 * interpreter type, so they must already have exactly that type, and C#'s remainder is applied.
 * The sign follows the left operand, so -7 % 3 gives -1. A zero divisor throws
 * DivideByZeroException for integer types and decimal, and gives NaN for float and double.
 */
using System;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Execution;
using Interpreter.State.Values;
using Interpreter.State.Types;
using Interpreter.CSharp;
using Common.Documents;
using Common.Documents.Tokens;

namespace Interpreter.Expressions.Operators
{
	internal class ModulusOperator : NumericalBinaryOperator
	{
		public ModulusOperator() : base("%") { }

		public override int Precedens { get { return MODULUS_PRECEDENS; } }

		protected override object DoOperation(NumericalType type, object leftValue, object rightValue)
		{
			// ByteType is unboxed as a signed sbyte and UByteType as byte. For sbyte, short, char,
			// byte and ushort, C# promotes the result to int, so the boxed result is an int.
			if (type is ByteType)
			{
				return (sbyte)leftValue % (sbyte)rightValue;
			}
			if (type is ShortType)
			{
				return (short)leftValue % (short)rightValue;
			}
			if (type is CharacterType)
			{
				return (char)leftValue % (char)rightValue;
			}
			if (type is IntegerType)
			{
				return (int)leftValue % (int)rightValue;
			}
			if (type is LongType)
			{
				return (long)leftValue % (long)rightValue;
			}
			if (type is FloatType)
			{
				return (float)leftValue % (float)rightValue;
			}
			if (type is DoubleType)
			{
				return (double)leftValue % (double)rightValue;
			}
			if (type is DecimalType)
			{
				return (decimal)leftValue % (decimal)rightValue;
			}
			if (type is UByteType)
			{
				return (byte)leftValue % (byte)rightValue;
			}
			if (type is UShortType)
			{
				return (ushort)leftValue % (ushort)rightValue;
			}
			if (type is UIntegerType)
			{
				return (uint)leftValue % (uint)rightValue;
			}
			if (type is ULongType)
			{
				return (ulong)leftValue % (ulong)rightValue;
			}
			throw new Exception("Could not perform % on operands");
		}

		internal override void ToSource(CSContext context)
		{
			context.Write("%");
		}
	}
}
