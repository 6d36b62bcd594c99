/*
 * Builds array values from brace initializers like { 1, 2 } or nested { { 1 }, { 2 } }. Type
 * checking reports mixed nested and plain elements, elements that cannot be cast to an expected
 * element type and elements with no common base type, then derives the array type. Evaluation runs
 * the element expressions one at a time through the expression stack and then fills a new array
 * with their cast results. ToSource writes the initializer back as C# text, adding casts where an
 * element's type differs from the expected one.
 */
using System;
using System.Collections.Generic;
using Interpreter.Execution;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Compilation.Events;
using Interpreter.Compilation;
using Interpreter.CSharp;
using Interpreter.Expressions.Operators;
using Interpreter.Statements;
using Interpreter.State.Variables;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Common;

namespace Interpreter.Expressions {
	internal class ArrayInitializerExpression : AbstractExpression {
		private List<IExpression> initializerExpressions;
		/// <summary>
		/// Null until ExpectedType is set; with it, elements are checked for castability instead of
		/// a common base type, and the result type is fixed.
		/// </summary>
		private IType expectedElementType;

		internal ArrayInitializerExpression() {
			initializerExpressions = new List<IExpression>();
			expectedElementType = null;
		}

		/// <summary>
		/// For an expected int with 3 dimensions this sets element type int with 2 dimensions and
		/// passes that on, and the next level down ends with plain int. It only reaches nested
		/// initializers already added, so it must be set after AddInitializerExpression; a null
		/// value changes nothing.
		/// </summary>
		internal ArrayType ExpectedType {
			set {
				if (value != null) {
					if (value.Dimensions > 1) {
						expectedElementType = new ArrayType(value.ElementType, value.Dimensions - 1);
						foreach (IExpression initializerExpression in initializerExpressions) {
							if (initializerExpression is ArrayInitializerExpression) {
								((ArrayInitializerExpression)initializerExpression).ExpectedType = (ArrayType)expectedElementType;
							}
						}
					} else if (value.Dimensions == 1) {
						expectedElementType = value.ElementType;
					}
				}
			}
		}

		internal void AddInitializerExpression(IExpression expression) {
			initializerExpressions.Add(expression);
		}

		public override void Evaluate(EContext context) {
			ExpressionState state = GetState(context);
			// Each call pushes the element at the current counter; once the counter has passed
			// every element, the results stored in state by index build the array.
			if (state.EvaluatingExpressionNumber < initializerExpressions.Count) {
				context.ExpressionStack.Push(context, initializerExpressions[state.EvaluatingExpressionNumber]);
			} else {
				ArrayType arrayType = (ArrayType)Type;
				ArrayReferenceValue arrayRef;
				// A one-dimensional array is sized with its element type, while a nested one is
				// given the whole array type, with the element count as its length.
				if (arrayType.Dimensions == 1) {
					arrayRef = new ArrayReferenceValue(context, arrayType.ElementType, initializerExpressions.Count);
				} else {
					arrayRef = new ArrayReferenceValue(context, arrayType, initializerExpressions.Count);
				}
				for (int i = 0; i < initializerExpressions.Count; i++) {
					// Each slot is a Variable, and the stored result is cast to its type, with the
					// element's source interval for error reporting.
					Variable variable = (Variable)arrayRef.Lookup(i).Value;
					variable.SetValue(context, TypeUtils.CastValue(variable.Type, (IValue)state[i], initializerExpressions[i].SourceInterval));
				}
				ReturnValueToExpression(context, arrayRef);
			}
		}

		protected override IType TypeCheckHook(CContext context) {
			if (initializerExpressions.Count > 0) {
				TypeCheck(context, initializerExpressions);
				int arrayInitializerCount = 0;
				foreach (IExpression initializerExpression in initializerExpressions) {
					if (initializerExpression is ArrayInitializerExpression) {
						arrayInitializerCount++;
					}
				}
				// Errors only for a mix: with { {1}, 2 } the count is 1 of 2, so the plain element
				// 2 is flagged.
				if (0 < arrayInitializerCount && arrayInitializerCount < initializerExpressions.Count) {
					foreach (IExpression initializerExpression in initializerExpressions) {
						if (!(initializerExpression is ArrayInitializerExpression)) {
							context.AddEvent(new Error(ErrorId.ArrayInitializerEitherAllOrNoneMustBeSubArrays, initializerExpression.SourceInterval));
						}
					}
				}
				IType firstType = initializerExpressions.First().Type;
				if (expectedElementType != null) {
					foreach (IExpression initializerExpression in initializerExpressions) {
						if (!TypeUtils.CanCastToType(expectedElementType, initializerExpression.Type)) {
							Error e = new Error(ErrorId.ArrayInitializerUnexpectedType, initializerExpression.SourceInterval);
							e.AddDetail(expectedElementType.Text);
							e.AddDetail(initializerExpression.Type.Text);
							context.AddEvent(e);
						}
					}
				} else {
					// Folds the common base type from the first element onward; on failure the
					// error marks that element and the type found so far is kept.
					for (int i = 1; i < initializerExpressions.Count; i++) {
						IType commonType = TypeUtils.CommonBaseType(context, firstType, initializerExpressions[i].Type);
						if (commonType != null) {
							firstType = commonType;
						} else {
							context.AddEvent(new Error(ErrorId.ArrayInitializerNoCommonBaseType, initializerExpressions[i].SourceInterval));
						}
					}
				}
				// With a declared type the result is the declared array type. Otherwise it comes
				// from the first element, if it is a nested initializer of dimension 2 this one
				// has dimension 3, or else from the elements' common type.
				if (expectedElementType != null) {
					return new ArrayType(expectedElementType);
				} else if (initializerExpressions.First() is ArrayInitializerExpression) {
					ArrayType type = (ArrayType)initializerExpressions.First().Type;
					return new ArrayType(type.ElementType, type.Dimensions + 1);
				} else {
					return new ArrayType(firstType);
				}
			}
			// With no elements the type comes only from expectedElementType.
			return new ArrayType(expectedElementType);
		}

		public override void ToSource(CSContext context) {
			ToSourceSub(context, true);
		}

		private void ToSourceSubInitializer(CSContext context) {
			ToSourceSub(context, false);
		}

		/// <summary>
		/// Only the outermost initializer writes "new" and the array type; nested ones write just
		/// their braces.
		/// </summary>
		private void ToSourceSub(CSContext context, Boolean topLevel) {
			if (topLevel) {
				context.Write("new ");
				Type.ToSource(context);
				context.Write(" ");
			}
			context.Write("{ ");
			for (int i = 0; i < initializerExpressions.Count; i++) {
				if (initializerExpressions[i] is ArrayInitializerExpression) {
					((ArrayInitializerExpression)initializerExpressions[i]).ToSourceSubInitializer(context);
				} else if (expectedElementType != null && !expectedElementType.Equals(initializerExpressions[i].Type)) {
					CSUtils.CastToSource(context, expectedElementType, initializerExpressions[i]);
				} else {
					initializerExpressions[i].ToSource(context);
				}
				if (i < initializerExpressions.Count - 1) {
					context.Write(", ");
				}
				if (initializerExpressions[i] is ArrayInitializerExpression) {
					context.WriteLine();
				}
			}
			// Removes the line break written after a trailing nested initializer so the closing
			// brace follows it directly.
			context.UndoNewLine();
			context.Write(" }");
		}
	}
}
