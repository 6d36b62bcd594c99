/*
 * Multiplies two numeric operands for the interpreter's * operator. DoOperation receives the
 * NumericalType already chosen for the operation and unboxes both operands to the matching CLR
 * type before multiplying, and ToSource writes "*" for C# output.
 */
using Interpreter.CSharp;
using Interpreter.State.Types;
using System;

namespace Interpreter.Expressions.Operators {

    class MultiplicationOperator : NumericalBinaryOperator {

        public MultiplicationOperator () : base ("*") {
        }

        public override int Precedens {
            get {
                return MULTIPLICATION_PRECEDENS;
            }
        }

        /// <summary>
        /// Each branch unboxes with a direct cast, so both operands must already be boxed as
        /// exactly that branch's type; a boxed int given with LongType would throw
        /// InvalidCastException. Products of the sbyte, short, char, byte and ushort branches are
        /// int, since C# widens those types before multiplying.
        /// </summary>
        protected override object DoOperation (NumericalType type, object leftValue, object rightValue) {
            if (type is ByteType) {
                return (sbyte)leftValue * (sbyte)rightValue;
            } else if (type is ShortType) {
                return (short)leftValue * (short)rightValue;
            } else if (type is CharacterType) {
                return (char)leftValue * (char)rightValue;
            } else if (type is IntegerType) {
                return (int)leftValue * (int)rightValue;
            } else if (type is LongType) {
                return (long)leftValue * (long)rightValue;
            } else if (type is FloatType) {
                return (float)leftValue * (float)rightValue;
            } else if (type is DoubleType) {
                return (double)leftValue * (double)rightValue;
            }
            else if (type is DecimalType) {
                return (decimal)leftValue * (decimal)rightValue;
            }
            else if (type is UByteType) {
                return (byte)leftValue * (byte)rightValue;
            }
            else if (type is UShortType) {
                return (ushort)leftValue * (ushort)rightValue;
            }
            else if (type is UIntegerType) {
                return (uint)leftValue * (uint)rightValue;
            }
            else if (type is ULongType) {
                return (ulong)leftValue * (ulong)rightValue;
            }
            // Reached by any NumericalType not matched by the checks above.
            throw new Exception("Could not perform * on operands");
        }

        internal override void ToSource (CSContext context) {
            context.Write("*");
        }

    }

}
