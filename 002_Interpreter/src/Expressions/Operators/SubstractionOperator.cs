/*
 * Subtracts two already-unboxed numeric operand values for the interpreter's - operator. It picks
 * the C# subtraction from the operand type handed in by NumericalBinaryOperator, and writes - when
 * generating C# source.
 */
using System;

using Common;

using Interpreter.Expressions.Operators;
using Interpreter.State;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
    internal class SubstractionOperator: NumericalBinaryOperator
    {
        internal SubstractionOperator(): base("-") { }

        public override int Precedens
        {
            get { return SUBSTRACTION_PRECEDENS; }
        }

        /// <summary>
        /// Both values must be boxed as the exact CLR type matching the type class, because
        /// unboxing to any other type throws InvalidCastException. A type not listed here ends in
        /// the generic exception at the bottom.
        /// </summary>
        protected override object DoOperation(NumericalType type, object leftValue, object rightValue)
        {
            if (type is ByteType)
            {
                // sbyte, short, char, byte and ushort operands are promoted to int, so the result
                // is a boxed int that can leave the operand's range: for UByteType, 3 - 5 gives -2
                // rather than wrapping.
                return (sbyte)leftValue - (sbyte)rightValue;
            }
            else if (type is ShortType)
            {
                return (short)leftValue - (short)rightValue;
            }
            else if (type is CharacterType)
            {
                return (char)leftValue - (char)rightValue;
            }
            else if (type is IntegerType)
            {
                return (int)leftValue - (int)rightValue;
            }
            else if (type is LongType)
            {
                return (long)leftValue - (long)rightValue;
            }
            else if (type is FloatType)
            {
                return (float)leftValue - (float)rightValue;
            }
            else if (type is DoubleType)
            {
                return (double)leftValue - (double)rightValue;
            }
            else if (type is DecimalType)
            {
                return (decimal)leftValue - (decimal)rightValue;
            }
            else if (type is UByteType)
            {
                return (byte)leftValue - (byte)rightValue;
            }
            else if (type is UShortType)
            {
                return (ushort)leftValue - (ushort)rightValue;
            }
            else if (type is UIntegerType)
            {
                // uint and ulong keep their own type, so in an unchecked context 3 - 5 for
                // UIntegerType wraps to 4294967294 instead of going negative.
                return (uint)leftValue - (uint)rightValue;
            }
            else if (type is ULongType)
            {
                return (ulong)leftValue - (ulong)rightValue;
            }
            else
            {
                throw new Exception("Could not perform - on operands");
            }
        }

        internal override void ToSource(CSContext context)
        {
            context.Write("-");
        }
    }
}
