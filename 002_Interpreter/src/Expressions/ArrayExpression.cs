/*
 * Evaluates an array element access one step at a time on the expression stack, and type checks it
 * beforehand. Initialize stores the pending dot memento in a per-context state and clears the dot.
 * Each Evaluate call then pushes the index expression at the state's counter and returns, until
 * the counter reaches the number of indexes. The final call restores the memento, resolves the
 * array variable, converts the evaluated indexes to int and looks up the element. It hands back
 * either a reference to the element or the element's value.
 */
using System;
using System.Collections.Generic;
using Interpreter.State.Types;
using Interpreter.Compilation.Events;
using Common.Documents;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Compilation;
using Common;
using Interpreter.State.Variables;
using Interpreter.State.Values;
using Interpreter.Parsing;
using Interpreter.Execution;
using Interpreter.CSharp;

namespace Interpreter.Expressions
{
	internal class ArrayExpression : VariableExpression
	{
		/// <summary>
		/// Index expressions in source order. Their count decides how many dimensions are indexed,
		/// and with zero indexes the access refers to the array variable itself.
		/// </summary>
		private List<IExpression> indexExpressions;

		internal ArrayExpression(NameSourceInterval name)
			: base(name)
		{
			indexExpressions = new List<IExpression>();
		}

		internal void AddIndex(IExpression indexExpression)
		{
			indexExpressions.Add(indexExpression);
		}

		internal List<IExpression> IndexExpressions
		{
			get
			{
				return indexExpressions;
			}
		}


		public override void Initialize(EContext context)
		{
			ArrayExpressionState state = new ArrayExpressionState();
			// The dot is saved and cleared so the index expressions resolve their own names
			// without the pending qualifier. Evaluate restores it just before it resolves the
			// array name.
			state.DotMemento = context.GetDotMemento();
			context.ClearDot();
			SetState(context, state);
		}

		public override void Evaluate(EContext context)
		{
			ArrayExpressionState state = (ArrayExpressionState)GetState(context);

			// Each pass evaluates one index: that index expression is pushed above this one and
			// runs before Evaluate is called again. For a[ i, j ] this takes two passes before the
			// lookup.
			if (state.EvaluatingExpressionNumber < indexExpressions.Count)
			{
				context.ExpressionStack.Push(context, indexExpressions[state.EvaluatingExpressionNumber]);
				return;
			}

			// All left side expressions are executed, find the array reference and the index 
			// expressions value to find the array element value.

			context.SetDotMemento(state.DotMemento);
			ResolvedVariable resolvedVariable = context.ResolveVariable(this.name, false);
			if (resolvedVariable == null)
			{
				Error error = new Error(ErrorId.VariableNotYetDeclared, name.SourceInterval);
				error.AddDetail(name.Text);

				RuntimeError runtimeError = new RuntimeError();
				runtimeError.Error = error;
				throw runtimeError;
			}

			if (TypeUtils.CanAccess(context, resolvedVariable) == false)
			{
				throw new Exception("Cannot access variable '" + resolvedVariable.Variable.Name +
					                "' because it is " + resolvedVariable.Variable.Access.ToString().ToLower() + ".");
			}
			
			ArrayReferenceVariable variable = (ArrayReferenceVariable)resolvedVariable.Variable;

			// A null array gives a positioned runtime error here; without this check the cast on
			// the next line would fail as a plain .NET exception.
			if (variable.GetValue(context) is NullReferenceValue)
			{
				RuntimeError error = new RuntimeError();
				error.Error = new Error(ErrorId.ArrayNullReferenceException, name.SourceInterval);
				throw error;
			}

			ArrayReferenceValue array = (ArrayReferenceValue)variable.GetValue(context);

			VariableReferenceValue valueRef;
			if (!indexExpressions.Empty())
			{
				List<int> indexes = new List<int>();
				for (int i = 0; i < indexExpressions.Count; i++)
				{
					// Each evaluated index is stored in the state by position. It is converted to
					// the interpreter's integer type and then unboxed to int.
					indexes.Add((int)TypeUtils.CastValue(IntegerType.Type, (IValue)state[i], null).Value);
				}

				valueRef = Lookup(context, array, indexes);
			}
			else
			{
				// With no indexes, the result is a reference to the array variable itself.
				valueRef = new VariableReferenceValue(variable);
			}

			// Reference targets get the element reference. Any other target gets the element
			// variable's current value.
			if (this.evaluationTargetType == ExpressionTargetType.Reference)
			{
				ReturnValueToExpression(context, valueRef);
			}
			else
			{
				ReturnValueToExpression(context, ((Variable)valueRef.Value).GetValue(context));
			}

		}

		/// <summary>
		/// Turns a failed lookup into a positioned runtime error. The exception message is split on
		/// whitespace, and words 1 to 3 are read as the failing index's position, its value and a
		/// count; the count is reduced by one before it is reported. For the words x 1 7 5, the
		/// error points at the second index expression. Because 7 is not negative, the error is
		/// ArrayIndexToLarge with details 7 and 4.
		/// </summary>
		private VariableReferenceValue Lookup(EContext context, ArrayReferenceValue array, List<int> indexes)
		{
			try
			{
				return array.Lookup(context, indexes);
			}
			catch (Exception fault)
			{
				RuntimeError error = new RuntimeError();
				string[] msg = fault.Message.Split();

				int expressionIndex = int.Parse(msg[1]);
				int index = int.Parse(msg[2]);
				int count = int.Parse(msg[3]) - 1;

				if (index < 0)
				{
					Error rError = new Error(ErrorId.ArrayIndexNegative, indexExpressions[expressionIndex].SourceInterval);
					rError.AddDetail(index);
					error.Error = rError;
				}
				else
				{
					Error rError = new Error(ErrorId.ArrayIndexToLarge, indexExpressions[expressionIndex].SourceInterval);
					rError.AddDetail(index);
					rError.AddDetail(count);
					error.Error = rError;
				}

				throw error;
			}
		}

		protected override Interpreter.State.Types.IType TypeCheckHook(Interpreter.Compilation.CContext context)
		{
			this.variableInfo = context.GetVariableInfo(this.name);

			if (this.variableInfo == null)
			{
				Error error = new Error(ErrorId.UnknownArrayReferenceName, name.SourceInterval);
				error.AddDetail(name.Text);
				context.AddEvent(error);

				return ErrorPseudoType.Type;
			}

			if (variableInfo.Type is ArrayType)
			{
				ArrayType arrayType = (ArrayType)variableInfo.Type;
				bool hasErrors = false;

				// Temporarily disable the marching of the call-stack using '.'
				//
				using (new ParserContext.DotResetter(context))
				{
					// Typecheck the index expressions
					AbstractExpression.TypeCheck(context, indexExpressions);
				}
			

				// Check that the index expressions type is IntegerType.
				foreach (IExpression expression in indexExpressions)
				{
					// Every index is checked, so each bad index gets its own error. An empty index
					// slot is reported as missing rather than as non-integer.
					if (expression is NoExpression)
					{
						context.AddEvent(new Error(ErrorId.MissingIndexExpression, expression.SourceInterval));
						hasErrors = true;
					}
					else if (!(expression.Type is IntegerType))
					{
						context.AddEvent(new Error(ErrorId.IndexExpressionNotInteger, expression.SourceInterval));
						hasErrors = true;
					}
				}

				if (hasErrors)
				{
					return ErrorPseudoType.Type;
				}

				// With a 3-dimensional array, 3 indexes give the element type and 1 index gives a
				// 2-dimensional array of the same element type. More indexes than dimensions index
				// something that is not an array.
				if (arrayType.Dimensions == indexExpressions.Count)
				{
					return arrayType.ElementType;
				}

				if (arrayType.Dimensions > indexExpressions.Count)
				{
					return new ArrayType(arrayType.ElementType, arrayType.Dimensions - indexExpressions.Count);
				}

			}

			// Reached both when the variable is not an array and when there are more indexes than
			// dimensions.
			Error notArrayError = new Error(ErrorId.VariableNotArrayReferenceVariable, name.SourceInterval);
			notArrayError.AddDetail(name.Text);
			context.AddEvent(notArrayError);

			return ErrorPseudoType.Type;
		}

		public override void ToSource(CSContext context)
		{
			context.WriteVariableName(name);
			context.Write("[ ");
			for (int i = 0; i < indexExpressions.Count; i++)
			{
				indexExpressions[i].ToSource(context);
				if (i < indexExpressions.Count - 1)
				{
					context.Write(", ");
				}
			}
			context.Write(" ]");
		}

		class ArrayExpressionState : ExpressionState
		{
			internal ArrayExpressionState()
			{
				DotMemento = null;
			}

			internal EDotMemento DotMemento { get; set; }
		}
	}
}
