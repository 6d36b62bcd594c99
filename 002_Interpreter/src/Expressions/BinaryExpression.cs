/*
 * Represents an expression with two operands and handles it in three ways: step-by-step evaluation
 * on the expression stack, type checking, and translation to C# source. Evaluate is re-entered
 * with the expression state's counter. It pushes the left operand, then the right one, then
 * applies the operator to the two collected values, so operands are evaluated left to right.
 * TypeCheckHook checks the left side first, so that its array type can be handed to an initializer
 * on the right. ToSource routes reference equality, concatenation with non-strings and mixed
 * signedness through helpers or casts, so the C# result matches the interpreter.
 */
using System;
using Common.Services;
using Interpreter.CSharp;
using Interpreter.Compilation;
using Common.Documents.Tokens;
using Common.Reporting;
using Interpreter.Execution;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Values;
using Interpreter.Expressions.Operators;
using Interpreter.Compilation.Events;
using Common.Documents;
using Interpreter.State.Types;
using Interpreter.Objects;
using Interpreter.Consoles;

namespace Interpreter.Expressions
{
    internal class BinaryExpression : AbstractExpression
    {
        protected BinaryOperator theOperator;
        protected IExpression leftOperand;
        protected IExpression rightOperand;

        /// <summary>
        /// The source interval spans from the left operand to the right one. If building it throws,
        /// for instance because an operand has no interval, the exception is swallowed and the
        /// interval stays unset.
        /// </summary>
        internal BinaryExpression(BinaryOperator theOperator, IExpression leftOperand, IExpression rightOperand)
        {
            this.theOperator = theOperator;
            this.leftOperand = leftOperand;
            this.rightOperand = rightOperand;

			try
			{
				this.SourceInterval = new TextFileInterval(leftOperand.SourceInterval, rightOperand.SourceInterval);
			}
			catch
			{
			} 
        }

        public override void Evaluate(EContext context)
        {
			try
			{
				ExpressionState state = GetState(context);

				switch (state.EvaluatingExpressionNumber)
				{
					// Step 0 evaluates the left operand and step 1 the right. Their values are
					// read back from state[0] and state[1] in step 2.
					case 0:
						context.ExpressionStack.Push(context, leftOperand);
						break;
					case 1:
						context.ExpressionStack.Push(context, rightOperand);
						break;
					case 2:
						IValue leftValue = (IValue)state[0];
						IValue rightValue = (IValue)state[1];
						// The operator gets the current context before Operate runs.
						theOperator.Context = context;
						ReturnValueToExpression(context, theOperator.Operate(context, leftValue, rightValue));
						break;
				}
			}
			catch (DivideByZeroException)
			{
				// A host integer or decimal division by zero becomes a language-level runtime
				// error located at this whole expression.
				RuntimeError error = new RuntimeError();
				error.Error = new Error(ErrorId.DivideByZeroException, SourceInterval);
				throw error;
			}
        }

        override protected IType TypeCheckHook(CContext context)
        {
            // The left operand is checked first because its type decides how the right side is
            // checked.
            TypeCheck(context, ref leftOperand);

            // Anonymous array
            if ((leftOperand.Type is ArrayType) && (theOperator is AbstractAssignmentOperator) && (rightOperand is ArrayInitializerExpression))
            {
                // This must happen before the right operand is checked. For example, with int[] a,
                // the assignment a = {1, 2} lets the initializer take the type int[].
                ArrayInitializerExpression arrayInitializerExpression = (ArrayInitializerExpression) rightOperand;
                arrayInitializerExpression.ExpectedType = (ArrayType) leftOperand.Type;
            }

            TypeCheck(context, ref rightOperand);

            // If either operand already failed, the error type propagates and the operator's own
            // check is skipped, so one error is not reported twice.
            if ((leftOperand.Type is ErrorPseudoType) || (rightOperand.Type is ErrorPseudoType))
            {
                return ErrorPseudoType.Type;
            }

            return theOperator.TypeCheck(context, leftOperand, rightOperand);
        }

		public override void ToSource(CSContext context)
		{
			// Equality between two class-typed operands is written as helper calls instead of C#
			// == and !=, which keeps it a reference comparison.
			if ((theOperator is EqualOperator) && (leftOperand.Type is Class) && (rightOperand.Type is Class))
			{
				context.Write("UtilityMethods.ObjectReferenceEqual( ");
				leftOperand.ToSource(context);
				context.Write(", ");
				rightOperand.ToSource(context);
				context.Write(")");
				return;
			}
			if ((theOperator is NotEqualOperator) && (leftOperand.Type is Class) && (rightOperand.Type is Class))
			{
				context.Write("UtilityMethods.ObjectReferenceNotEqual( ");
				leftOperand.ToSource(context);
				context.Write(", ");
				rightOperand.ToSource(context);
				context.Write(")");
				return;
			}

            // Concatenation applies when the operator is + or += and either side is a string. Each
            // non-string side is then converted. A boolean goes through BooleanToString because C#
            // would write "True" where the interpreter writes "true".
            bool toStringCastNeeded = (theOperator is AdditionOperator || theOperator is AssignmentAdditionOperator) && (TypeUtils.IsStringType(leftOperand.Type) || TypeUtils.IsStringType(rightOperand.Type));

            // NarrowingCastToSource writes its own opening text. When it returns true, an extra
            // closing parenthesis is written at the end.
            bool narrowed = theOperator is NumericalBinaryOperator && NarrowingCastToSource(context);
            // Arithmetic on two literals is folded by C#, which refuses an overflow there unless
            // unchecked, while the interpreter wraps it like any other.
            context.Write(leftOperand is LiteralExpression && rightOperand is LiteralExpression && Type is NumericalType ? "unchecked( " : "( ");
            if (toStringCastNeeded)
            {
                if (leftOperand.Type == BooleanType.Type)
                {
                    WrapInMethodCall(context, "UtilityMethods.BooleanToString", leftOperand);
                }
                // Floating point numbers go through a helper, since the .NET Framework writes
                // fewer digits than the interpreter.
                else if (leftOperand.Type == FloatType.Type || leftOperand.Type == DoubleType.Type)
                {
                    WrapInMethodCall(context, "UtilityMethods.NumberToString", leftOperand);
                }
                else if (theOperator is AdditionOperator && (leftOperand.Type == NullReferenceType.Type || (leftOperand.Type is Class && !TypeUtils.IsStringType(leftOperand.Type))))
                {
                    WrapInMethodCall(context, "UtilityMethods.ObjectReferenceToString", leftOperand);
                }
                else if (!TypeUtils.IsStringType(leftOperand.Type))
                {
                    // Remaining non-string types, such as integers, use C#'s own ToString().
                    using (new CSContext.StringInstantiator(context))
                    {
                        leftOperand.ToSource(context);
                        context.Write(".ToString()");
                    }
                }
                else
                {
                    leftOperand.ToSource(context);
                }
            }
            else
            {
                OperandToSource(context, leftOperand);
            }
            context.Write(" ");
		    theOperator.ToSource(context);
            context.Write(" ");
		    if (toStringCastNeeded)
		    {
                if (rightOperand.Type == BooleanType.Type)
                {
                    WrapInMethodCall(context, "UtilityMethods.BooleanToString", rightOperand);
                }
                else if (rightOperand.Type == FloatType.Type || rightOperand.Type == DoubleType.Type)
                {
                    WrapInMethodCall(context, "UtilityMethods.NumberToString", rightOperand);
                }
                else if (rightOperand.Type == NullReferenceType.Type || (rightOperand.Type is Class && !TypeUtils.IsStringType(rightOperand.Type)))
                {

                    WrapInMethodCall(context, "UtilityMethods.ObjectReferenceToString", rightOperand);
                }
                else if (!TypeUtils.IsStringType(rightOperand.Type))
                {
                    using (new CSContext.StringInstantiator(context))
                    {
                        rightOperand.ToSource(context);
                        context.Write(".ToString()");
                    }
                }
                else
                {
                    rightOperand.ToSource(context);
                }
            }
            else
            {
                OperandToSource(context, rightOperand);
            }
		    // Closes the parenthesis opened before the left operand, plus the narrowing one when
		    // it was opened.
		    context.Write(narrowed ? " ) )" : " )");
		}

        /// <summary>
        /// Where the interpreter widens an unsigned operand to a signed type, as uint - int to
        /// long, the operand is cast to it, since C# would keep such arithmetic unsigned.
        /// </summary>
        private void OperandToSource(CSContext context, IExpression operand)
        {
            // The cast is written in front of each qualifying operand separately, so both sides
            // can be converted to the result type.
            if (theOperator is NumericalBinaryOperator && operand.Type is ASymmetricalType && Type is SymmetricalType)
            {
                context.Write("(");
                Type.ToSource(context);
                context.Write(") ");
            }
            operand.ToSource(context);
        }

        /// <summary>
        /// Writes methodName( e1, e2 ). With the single expression used in this class, that gives
        /// Name( x ).
        /// </summary>
        private void WrapInMethodCall(CSContext context, string methodName, params IExpression[] expressions)
        {
            context.Write(methodName + "( ");
            for (int i = 0; i < expressions.Length; i++)
            {
                expressions[i].ToSource(context);
                if (i < expressions.Length - 1)
                {
                    context.Write(", ");
                }
            }
            context.Write(" )");
        }
    }
}
