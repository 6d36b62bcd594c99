using System.Collections.Generic;
using Common;
using Interpreter.Expressions.Operators;
using Common.Documents;
using Interpreter.State.Values;
using Interpreter.Parsing;
using Interpreter.Compilation;

namespace Interpreter.Expressions {
	internal class PostfixUtils {
	    /// <summary>
	    /// Shunting-yard conversion of infix to postfix; returns null when a right bracket has no
	    /// matching left bracket on the operator stack. Each pass either dequeues input or pops the
	    /// stack, so the loop ends.
	    /// </summary>
	    internal static Queue<TextFileIntervalWrapper> FromInfixToPostfix(Queue<TextFileIntervalWrapper> infix) {
			Queue<TextFileIntervalWrapper> result = new Queue<TextFileIntervalWrapper>();
			Stack<TextFileIntervalWrapper> operators = new Stack<TextFileIntervalWrapper>();

            while (infix.Count > 0) {
				Common.Documents.TextFileIntervalWrapper infixElement = infix.Peek();
				object infixObject = infixElement.Attached;

				if (infixObject is Operator) {
					// When the second part of a ternary arrives while the ternary sits on top, it is
					// pushed above it as a marker that the ternary has its ":". Its precedence is
					// the lowest, so a "?" in the else part is pushed above it, which makes ?:
					// right-associative. The tree builder skips the ":", leaving one ternary node
					// that takes three operands.
					if (!(operators.Empty()) &&
						operators.Peek().Attached is TernaryOperator &&
						infix.Peek().Attached is TernarySecondOperator)
						operators.Push(infix.Dequeue());
					// A ":" that meets the ":" of a nested ternary ends that ternary, as in
					// "a ? b ? c : d : e", so the marker and its "?" are popped together.
					else if (!(operators.Empty()) &&
						operators.Peek().Attached is TernarySecondOperator &&
						infix.Peek().Attached is TernarySecondOperator) {
						result.Enqueue(operators.Pop());
						result.Enqueue(operators.Pop());
					}
					// Until its ":" arrives, a "?" on top acts as a left bracket for the middle part.
					else if (operators.Empty() || operators.Peek().Attached is LeftBracket || operators.Peek().Attached is TernaryOperator)
						operators.Push(infix.Dequeue());
					else if (operators.Peek().Attached is UnaryOperator && infix.Peek().Attached is UnaryOperator) {
						// Stacked unary operators stay on the stack so that the innermost one is
						// applied first, as in "- -x".
						operators.Push(infix.Dequeue());
					}
					else if (operators.Peek().Attached is AbstractAssignmentOperator && infix.Peek().Attached is AbstractAssignmentOperator) { // This case only occurs when two assignment operators are one after the other, which requires the latter one to be evaluated first, and thus needs to stay on the stack.
						operators.Push(infix.Dequeue());
					}
					else if (operators.Peek().Attached is Operator) {
						Operator topOperator = (Operator)operators.Peek().Attached;
						Operator thisOperator = (Operator)infix.Peek().Attached;
						// A strictly lower top precedence means push; an equal one pops first, so
						// "a - b - c" becomes "a b - c -", which is left-associative.
						if (topOperator.Precedens < thisOperator.Precedens)
							operators.Push(infix.Dequeue());
						else
							result.Enqueue(operators.Pop());
					}
				}


				else if (infixObject is LeftBracket) {
                    operators.Push(infix.Dequeue());
                }


				else if (infixObject is RightBracket) {
					// A right bracket is not dequeued until its left bracket is reached, so one
					// bracket may trigger several passes that each pop one operator.
					if (operators.Empty())
						return null;
					if (operators.Peek().Attached is LeftBracket) {
						infix.Dequeue();
						operators.Pop();
					}
					else
						result.Enqueue(operators.Pop());
				}


				else
					result.Enqueue(infix.Dequeue());
			}
			// Operators left on the stack are flushed at the end; an unmatched left bracket would
			// also be emitted here as an operand.
			while (!operators.Empty())
				result.Enqueue(operators.Pop());


			return result;
		}
    
		/// <summary>
		/// Builds the tree by popping operands in reverse order: right before left, and else before
		/// then before condition. Any malformed input, such as a stack underflow or a failed cast,
		/// gives null, and so does any count of leftover roots other than one.
		/// </summary>
		internal static IExpression PostfixToExpressionTree(Queue<TextFileIntervalWrapper> expression, CContext context) {
			try {
				Stack<object> expressionTree = new Stack<object>();


				while (expression.Count > 0) {
					TextFileIntervalWrapper element = expression.Dequeue();


					if (element.Attached is Operator) {
						Operator oper = (Operator)element.Attached;


						if (oper is UnaryOperator) {
							UnaryOperator unaryOperator = (UnaryOperator)oper;
							// The operator instance is given its source location here, so the same
							// instance must not be shared between positions.
							unaryOperator.SourceInterval = element.TextLocation;
							IExpression operand = (IExpression)expressionTree.Pop();
							expressionTree.Push(unaryOperator.CreateContainingExpression(operand));
						}
						else if (oper is BinaryOperator) {
							BinaryOperator binaryOperator = (BinaryOperator)oper;
							binaryOperator.SourceInterval = element.TextLocation;
							IExpression rightOperand = (IExpression)expressionTree.Pop();
							IExpression leftOperand = (IExpression)expressionTree.Pop();
							expressionTree.Push(binaryOperator.CreateContainingExpression(leftOperand, rightOperand, context));
						}
						else if (oper is TernaryOperator) {
							TernaryOperator ternaryOperator = (TernaryOperator)oper;
							ternaryOperator.SourceInterval = element.TextLocation;
							IExpression rightElseExpression = (IExpression)expressionTree.Pop();
							IExpression leftThenExpression = (IExpression)expressionTree.Pop();
							IExpression condition = (IExpression)expressionTree.Pop();
							expressionTree.Push(ternaryOperator.CreateContainingExpression(condition, leftThenExpression, rightElseExpression));
						}
					}
					else {
						expressionTree.Push(CreateOperand(context, element));
					}
				}


				if (expressionTree.Count == 1)
					return (IExpression)expressionTree.Pop();
				return null;
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// The order of checks matters: StringValue is also an IValue, so it must be tested before
		/// the general literal case. An operand of any other type leaves expression null, and the
		/// next line then throws, which the caller's catch turns into a null tree.
		/// </summary>
		static IExpression CreateOperand(CContext context, TextFileIntervalWrapper element) {
			IExpression expression = null;
			object operand = element.Attached;

			if (operand is IExpression)
				expression = (IExpression)operand;
			
			else if (operand is StringValue)
				expression = new StringLiteralExpression((string)((StringValue)operand).Value);

			else if (operand is IValue)
				expression = new LiteralExpression((IValue)operand);

			else if (operand is string)
				expression = new VariableExpression(new NameSourceInterval((string)operand, element.TextLocation));

			expression.SourceInterval = element.TextLocation;

			return expression;
		}
	}
}
