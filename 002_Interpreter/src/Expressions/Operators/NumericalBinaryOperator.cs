/*
 * Provides shared logic for binary operators that work on numeric operands. At type check the
 * result is the best common type of the two operands; any other pair of types records an error and
 * returns the error type. At run time both operand values are cast to that common type, the
 * subclass's DoOperation computes the result, and the result is converted to the type's backing
 * CLR type before it is wrapped as a primitive value.
 */
using System;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Common.Documents;
using Interpreter.Compilation.Events;

namespace Interpreter.Expressions.Operators
{
    internal abstract class NumericalBinaryOperator : BinaryOperator
    {
        internal NumericalBinaryOperator(string text) : base(text)
        {
        }

        override internal IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression)
        {
            if (leftExpression.Type is NumericalType && rightExpression.Type is NumericalType)
            {
                // BestCommonType picks a single type for both operands, and that type becomes the
                // type of the whole expression.
                return TypeUtils.BestCommonType(leftExpression.Type as NumericalType, rightExpression.Type as NumericalType);
            }

            // The error spans from the start of the left operand to the end of the right operand,
            // and the operator text, such as "+", is added as its detail.
            Error error = new Error(ErrorId.BinaryOperatorCannotOperateOnTheseOperands, new TextFileInterval(leftExpression.SourceInterval, rightExpression.SourceInterval));
            error.AddDetail(this.Text);
            context.AddEvent(error);

            return Compilation.TypeChecking.ErrorPseudoType.Type;
        }

        override internal IValue Operate(EContext context, IValue leftOperand, IValue rightOperand)
        {
            if (leftOperand.Type is NumericalType && rightOperand.Type is NumericalType)
            {
                NumericalType bestType = TypeUtils.BestCommonType(leftOperand.Type as NumericalType, rightOperand.Type as NumericalType);

                // Casting both operands to the common type means DoOperation can unbox both values
                // as one CLR type.
                IValue castedLeftOperand = TypeUtils.CastValue(bestType, leftOperand);
                IValue castedRightOperand = TypeUtils.CastValue(bestType, rightOperand);

                object result = DoOperation(bestType, castedLeftOperand.Value, castedRightOperand.Value);

                // DoOperation can return a wider type than the operands. For example, short 30000
                // + 30000 gives int 60000. Convert.ChangeType narrows it to short, and because
                // 60000 does not fit it throws an OverflowException.
                return PrimitiveValue.Create(bestType, Convert.ChangeType(result, bestType.BackingType));
            }
            else
            {
                // Only reached when a non-numeric value arrives at run time.
                throw new Exception("operator cannot operate on operand");
            }
        }

        private double ValueToDouble(IValue value)
        {
            if (value.Type is DoubleType)
            {
                return (double)value.Value;
            }
            else if (value.Type is IntegerType)
            {
                return (int)value.Value;
            }
            else if (value.Type is CharacterType)
            {
                return (char)value.Value;
            }
            else
            {
                // Should never happen
                throw new Exception("[NumericalBinaryOperator.ValueToDouble()] Neither double, integer or character");
            }
        }

        private int ValueToInteger(IValue value)
        {
            if (value.Type is DoubleType)
            {
                return (int)(double)value.Value;
            }
            else if (value.Type is IntegerType)
            {
                return (int)value.Value;
            }
            else if (value.Type is CharacterType)
            {
                return (char)value.Value;
            }
            else
            {
                // Should never happen
                throw new Exception("[NumericalBinaryOperator.ValueToInteger()] Neither double, integer or character");
            }
        }

        /// <summary>
        /// Both values have already been cast to the backing type of type. The result may be a
        /// wider CLR numeric type, which Operate then converts.
        /// </summary>
        protected abstract object DoOperation(NumericalType type, object leftValue, object rightValue);

        protected bool IsNumericValue(IValue value)
        {
            return IsNumericType(value.Type);
        }

        protected bool IsNumericType(IType type)
        {
            return type is IntegerType || type is DoubleType;
        }
    }
}
