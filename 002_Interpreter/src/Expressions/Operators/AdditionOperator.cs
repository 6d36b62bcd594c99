/*
 * Handles the + operator for both string concatenation and numeric addition. At type check, if
 * either operand is a string the result is the String class, unless the other side is a class
 * literal or void, which is reported as an error. Otherwise the numeric rules of the base class
 * apply. At run time, an object reference on either side makes both operands go through ToString
 * and produces a new String object. Numeric operands go through the base Operate, which casts them
 * to a common type and then calls DoOperation.
 */
using Interpreter.Compilation;
using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.State;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Common.Documents;
using Interpreter.Compilation.Events;

namespace Interpreter.Expressions.Operators
{
    internal class AdditionOperator : NumericalBinaryOperator
    {
        internal AdditionOperator() : base("+")
        {
        }

        public override int Precedens
        {
            get { return ADDITION_PRECEDENS; }
        }

        override internal IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression)
        {
            // This branch is chosen when at least one side is a string.
            if (leftExpression.Type.IsStringType() || rightExpression.Type.IsStringType())
            {
                // The XOR is true when exactly one side is a string. When both sides are strings
                // the result is String with no further checks.
                if (leftExpression.Type.IsStringType() ^ rightExpression.Type.IsStringType())
                {
                    IExpression exp;
                    if (leftExpression.Type.IsStringType())
                    {
                        exp = rightExpression;
                    }
                    else
                    {
                        exp = leftExpression;
                    }

                    // The non-string side may be any value except a class literal or a void
                    // expression, because neither can be turned into text.
                    if (exp is LiteralClassExpression || exp.Type == VoidType.Type)
                    {
                        Error error = new Error(ErrorId.BinaryOperatorCannotOperateOnTheseOperands, new TextFileInterval(leftExpression.SourceInterval, rightExpression.SourceInterval));
                        error.AddDetail(this.Text);
                        context.AddEvent(error);

                        // Returning the error type lets later type checks that compare against
                        // this expression succeed.
                        return Compilation.TypeChecking.ErrorPseudoType.Type;
                    }
                }

                return context.GetClass("String");
            }
            else
            {
                return base.TypeCheck(context, leftExpression, rightExpression);
            }
        }

        override internal IValue Operate(EContext context, IValue leftOperand, IValue rightOperand)
        {
            // A reference on either side selects concatenation. For example, a string plus an int
            // converts both operands to text and joins them.
            if (leftOperand is ObjectReferenceValue || rightOperand is ObjectReferenceValue)
            {
                // Each operand is converted with a ToString call through ClassUtils, and the
                // joined text is wrapped in a new string object.
                string strLeftOperand = ClassUtils.CallToString(Context, leftOperand);
                string strRightOperand = ClassUtils.CallToString(Context, rightOperand);

                return new ObjectReferenceValue(ClassUtils.CreateStringObject(Context, strLeftOperand + strRightOperand));
            }
            else
            {
                return base.Operate(context, leftOperand, rightOperand);
            }
        }

        override protected object DoOperation(NumericalType type, object leftValue, object rightValue)
        {
            // Both values are already cast to the common type, so each branch unboxes both of them
            // to the same CLR type.
            if (type is ByteType)
            {
                // C# adds sbyte, short, char, byte and ushort operands as int. For example, 100 +
                // 100 gives int 200, and the base Operate narrows the result afterwards.
                return (sbyte)leftValue + (sbyte)rightValue;
            }
            else if (type is ShortType)
            {
                return (short)leftValue + (short)rightValue;
            }
            else if (type is CharacterType)
            {
                return (char)leftValue + (char)rightValue;
            }
            else if (type is IntegerType)
            {
                return (int)leftValue + (int)rightValue;
            }
            else if (type is LongType)
            {
                return (long)leftValue + (long)rightValue;
            }
            else if (type is FloatType)
            {
                return (float)leftValue + (float)rightValue;
            }
            else if (type is DoubleType)
            {
                return (double)leftValue + (double)rightValue;
            }
            else if (type is DecimalType)
            {
                return (decimal)leftValue + (decimal)rightValue;
            }
            else if (type is UByteType)
            {
                return (byte)leftValue + (byte)rightValue;
            }
            else if (type is UShortType)
            {
                return (ushort)leftValue + (ushort)rightValue;
            }
            else if (type is UIntegerType)
            {
                return (uint)leftValue + (uint)rightValue;
            }
            else if (type is ULongType)
            {
                return (ulong)leftValue + (ulong)rightValue;
            }
            else
            {
                // This is reached only for a NumericalType that none of the branches above
                // handles.
                throw new System.Exception("Could not perform + on operands");
            }
        }

        override internal void ToSource(CSContext context)
        {
            context.Write(this.Text);
        }
    }
}
