/*
 * Divides two already-unboxed numeric operand values for the interpreter's / operator. It picks
 * the C# division from the operand type that NumericalBinaryOperator passes in, and writes / when
 * generating C# source.
 */
using System;

using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.Expressions.Operators;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
    internal class DivisionOperator: NumericalBinaryOperator
    {
        public DivisionOperator(): base("/") { }

        public override int Precedens
        {
            get { return DIVISION_PRECEDENS; }
        }

        /// <summary>
        /// Each value is unboxed with the exact CLR type tied to its type class, so a value boxed
        /// as any other type makes the cast throw InvalidCastException. ByteType is unboxed as
        /// sbyte and UByteType as byte.
        /// </summary>
        protected override object DoOperation(NumericalType type, object leftValue, object rightValue)
        {
            if (type is ByteType)
            {
                // C# promotes sbyte, short, char, byte and ushort to int before dividing, so these
                // branches return a boxed int. Integer division truncates toward zero, so -7 / 2
                // gives -3.
                return (sbyte)leftValue / (sbyte)rightValue;
            }
            else if (type is ShortType)
            {
                return (short)leftValue / (short)rightValue;
            }
            else if (type is CharacterType)
            {
                return (char)leftValue / (char)rightValue;
            }
            else if (type is IntegerType)
            {
                return (int)leftValue / (int)rightValue;
            }
            else if (type is LongType)
            {
                return (long)leftValue / (long)rightValue;
            }
            else if (type is FloatType)
            {
                // Float and double division by zero does not throw but yields infinity or NaN: 1.0
                // / 0.0 gives positive infinity. The integral and decimal branches throw
                // DivideByZeroException instead.
                return (float)leftValue / (float)rightValue;
            }
            else if (type is DoubleType)
            {
                return (double)leftValue / (double)rightValue;
            }
            else if (type is DecimalType)
            {
                return (decimal)leftValue / (decimal)rightValue;
            }
            else if (type is UByteType)
            {
                return (byte)leftValue / (byte)rightValue;
            }
            else if (type is UShortType)
            {
                return (ushort)leftValue / (ushort)rightValue;
            }
            else if (type is UIntegerType)
            {
                return (uint)leftValue / (uint)rightValue;
            }
            else if (type is ULongType)
            {
                return (ulong)leftValue / (ulong)rightValue;
            }
            else
            {
                throw new Exception("Could not perform / on operands");
            }
        }

        internal override void ToSource(CSContext context)
        {
            context.Write("/");
        }
    }
}
