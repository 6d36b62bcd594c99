/*
 * Compares two numeric primitive values. Both are first cast to their best common numeric type,
 * and then the C# operator for that backing type is applied. The three comparisons share one
 * delegate-based path and differ only in the operator. Two helpers find a variable expression,
 * either given directly or as the right-most operand of a dot expression.
 */
using System;

using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.Expressions.Operators {
    internal static class OperatorUtils {
        /// <summary>
        /// Both arguments already share one numeric type when this is called; the result is a boxed
        /// bool.
        /// </summary>
        private delegate object Operation(IValue x, IValue y);

        /// <summary>
        /// Throws from PerformNumericalOperation when either value is not numerical.
        /// </summary>
        internal static bool LessThan(PrimitiveValue x, PrimitiveValue y) {
            return (bool)PerformNumericalOperation(LessThanOperation, x, y);
        }

        internal static bool Equals(PrimitiveValue x, PrimitiveValue y) {
            return (bool)PerformNumericalOperation(EqualsOperation, x, y);
        }

        internal static bool GreaterThan(PrimitiveValue x, PrimitiveValue y) {
            return (bool)PerformNumericalOperation(GreaterThanOperation, x, y);
        }

        /// <summary>
        /// Example: if BestCommonType picks LongType for an int and a long, both values are cast to
        /// long and the LongType branch compares them.
        /// </summary>
        private static object PerformNumericalOperation(Operation operation, PrimitiveValue x, PrimitiveValue y) {
            if (x.Type is NumericalType && y.Type is NumericalType) {
                IType bestCommonType = TypeUtils.BestCommonType(x.Type as NumericalType, y.Type as NumericalType);
                return operation(TypeUtils.CastValue(bestCommonType, x, null), TypeUtils.CastValue(bestCommonType, y, null));
            }
            throw new Exception("Could not perform operation on values");
        }

        /// <summary>
        /// Dispatches on x's type only and relies on the earlier cast having given y the same type.
        /// Each unboxing cast must match the boxed type exactly, or it throws InvalidCastException.
        /// ByteType values are unboxed as sbyte and UByteType values as byte.
        /// </summary>
        private static object LessThanOperation(IValue x, IValue y) {
            if (x.Type == ByteType.Type) {
                return (sbyte)x.Value < (sbyte)y.Value;
            }

            if (x.Type == UByteType.Type) {
                return (byte)x.Value < (byte)y.Value;
            }

            if (x.Type == ShortType.Type) {
                return (short)x.Value < (short)y.Value;
            }

            if (x.Type == CharacterType.Type) {
                return (char)x.Value < (char)y.Value;
            }

            if (x.Type == UShortType.Type) {
                return (ushort)x.Value < (ushort)y.Value;
            }

            if (x.Type == IntegerType.Type) {
                return (int)x.Value < (int)y.Value;
            }

            if (x.Type == UIntegerType.Type) {
                return (uint)x.Value < (uint)y.Value;
            }

            if (x.Type == LongType.Type) {
                return (long)x.Value < (long)y.Value;
            }

            if (x.Type == ULongType.Type) {
                return (ulong)x.Value < (ulong)y.Value;
            }

            // When either side is NaN, this returns false, and so do equality and greater-than.
            if (x.Type == FloatType.Type) {
                return (float)x.Value < (float)y.Value;
            }

            if (x.Type == DoubleType.Type) {
                return (double)x.Value < (double)y.Value;
            }

            if (x.Type == DecimalType.Type) {
                return (decimal)x.Value < (decimal)y.Value;
            }

            // Reached for any type other than the twelve numeric types checked above.
            throw new Exception("Unknown type!");
        }

        /// <summary>
        /// Float and double use exact equality. Decimal equality ignores scale, so 1.0m == 1.00m is
        /// true.
        /// </summary>
        private static object EqualsOperation(IValue x, IValue y) {
            if (x.Type == ByteType.Type) {
                return (sbyte)x.Value == (sbyte)y.Value;
            }

            if (x.Type == UByteType.Type) {
                return (byte)x.Value == (byte)y.Value;
            }

            if (x.Type == ShortType.Type) {
                return (short)x.Value == (short)y.Value;
            }

            if (x.Type == CharacterType.Type) {
                return (char)x.Value == (char)y.Value;
            }

            if (x.Type == UShortType.Type) {
                return (ushort)x.Value == (ushort)y.Value;
            }

            if (x.Type == IntegerType.Type) {
                return (int)x.Value == (int)y.Value;
            }

            if (x.Type == UIntegerType.Type) {
                return (uint)x.Value == (uint)y.Value;
            }

            if (x.Type == LongType.Type) {
                return (long)x.Value == (long)y.Value;
            }

            if (x.Type == ULongType.Type) {
                return (ulong)x.Value == (ulong)y.Value;
            }

            if (x.Type == FloatType.Type) {
                return (float)x.Value == (float)y.Value;
            }

            if (x.Type == DoubleType.Type) {
                return (double)x.Value == (double)y.Value;
            }

            if (x.Type == DecimalType.Type) {
                return (decimal)x.Value == (decimal)y.Value;
            }

            throw new Exception("Unknown type!");
        }

        /// <summary>
        /// Same dispatch order as LessThanOperation, using the &gt; operator.
        /// </summary>
        private static object GreaterThanOperation(IValue x, IValue y) {
            if (x.Type == ByteType.Type) {
                return (sbyte)x.Value > (sbyte)y.Value;
            }

            if (x.Type == UByteType.Type) {
                return (byte)x.Value > (byte)y.Value;
            }

            if (x.Type == ShortType.Type) {
                return (short)x.Value > (short)y.Value;
            }

            if (x.Type == CharacterType.Type) {
                return (char)x.Value > (char)y.Value;
            }

            if (x.Type == UShortType.Type) {
                return (ushort)x.Value > (ushort)y.Value;
            }

            if (x.Type == IntegerType.Type) {
                return (int)x.Value > (int)y.Value;
            }

            if (x.Type == UIntegerType.Type) {
                return (uint)x.Value > (uint)y.Value;
            }

            if (x.Type == LongType.Type) {
                return (long)x.Value > (long)y.Value;
            }

            if (x.Type == ULongType.Type) {
                return (ulong)x.Value > (ulong)y.Value;
            }

            if (x.Type == FloatType.Type) {
                return (float)x.Value > (float)y.Value;
            }

            if (x.Type == DoubleType.Type) {
                return (double)x.Value > (double)y.Value;
            }

            if (x.Type == DecimalType.Type) {
                return (decimal)x.Value > (decimal)y.Value;
            }

            throw new Exception("Unknown type!");
        }

        internal static bool IsVariableExpression(IExpression expression) {
            return AsVariableExpression(expression) == null ? false : true;
        }

        /// <summary>
        /// True only for a final variable, given directly or as the right-most operand of a dot
        /// expression.
        /// </summary>
        internal static bool IsConstantVariableExpression(IExpression expression) {
            VariableExpression variableExpression = AsVariableExpression(expression);
            return (variableExpression != null && variableExpression.IsFinal());
        }

        /// <summary>
        /// Example: for a.b.c whose right-most operand c is a variable expression, c is returned.
        /// Only the right-most operand is checked, and anything else gives null.
        /// </summary>
        private static VariableExpression AsVariableExpression(IExpression expression) {
            if (expression is VariableExpression) {
                return (VariableExpression)expression;
            } else if (expression is DotExpression) {
                IExpression rightMostOperand = ((DotExpression)expression).RightMostOperand;
                if (rightMostOperand is VariableExpression) {
                    return (VariableExpression)rightMostOperand;
                }
            }
            return null;
        }
    }
}
