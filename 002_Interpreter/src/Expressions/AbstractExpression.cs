/*
 * Base class for expression tree nodes, covering type checking, evaluation state and C# output.
 * Type checking runs once per node: TypeCheck calls TypeCheckHook and records its result in
 * typeCheckState, which Type then reads. The static TypeCheck helpers catch
 * VariableToLiteralClassException and put a LiteralClassExpression in place of the failing node.
 * During evaluation, each node keeps an ExpressionState in the EContext, created by Initialize and
 * removed by Cleanup. A finished node pops itself off the expression stack and hands its value to
 * the node below through OnOperandEvaluated.
 */
using System.Collections.Generic;

using Interpreter.State.Values;
using Interpreter.State.Types;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Parsing;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using System;
using Interpreter.State.Variables;
using Interpreter.Objects;

using CSharpProxy;
using Interpreter.CSharp;

namespace Interpreter.Expressions {
	internal abstract partial class AbstractExpression : IExpression {
		protected ExpressionTargetType evaluationTargetType = ExpressionTargetType.Value;

		protected Common.Documents.TextFileInterval sourceInterval = null;

		public Common.Documents.TextFileInterval SourceInterval {
			get { return sourceInterval; }
			set { sourceInterval = value; }
		}

		public IType Type { get { return typeCheckState.Type; } }

		/// <remarks>
		/// This method shound use hideous exception handling to find the target type.
		/// </remarks>
		public static void TypeCheck(CContext context, ref IExpression expression) {
			// If the check throws VariableToLiteralClassException, the caller's reference is
			// replaced by a LiteralClassExpression with the same source interval, and the new node
			// is checked in turn.
			try {
				expression.TypeCheck(context);
			}
			catch (VariableToLiteralClassException exception) {
				LiteralClassExpression literalClass = new LiteralClassExpression(exception.Class);
				literalClass.SourceInterval = expression.SourceInterval;
				expression = literalClass;
				expression.TypeCheck(context);
			}
		}

		public static void TypeCheck(CContext context, List<IExpression> expressions) {
			// Works like the ref overload for each element, replacing entries in place; null
			// entries are skipped.
			for (int i = 0; i < expressions.Count; i++) {
				try {
					if (expressions[i] != null)
						expressions[i].TypeCheck(context);
				}
				catch (VariableToLiteralClassException exception) {
					LiteralClassExpression literalClass = new LiteralClassExpression(exception.Class);
					literalClass.SourceInterval = expressions[i].SourceInterval;
					expressions[i] = literalClass;
					expressions[i].TypeCheck(context);
				}
			}
		}

		public void TypeCheck(CContext context) {
			// TypeCheckHook runs only when Begin returns true, and End stores its result for the
			// Type property.
			if (typeCheckState.Begin())
				typeCheckState.End(TypeCheckHook(context));
		}
		protected abstract IType TypeCheckHook(CContext context);

		public virtual ExpressionTargetType EvaluationTargetType {
			set { evaluationTargetType = value; }
		}

		public virtual bool CanEvaluateToReference() {
			return false;
		}

		public virtual void Initialize(EContext context) {
			SetState(context, new ExpressionState());
		}

		public virtual void Cleanup(EContext context) {
			context.RemoveState(this);
		}

		public abstract void Evaluate(EContext context);

		internal void ReturnValueToExpression(EContext context, IValue value) {
			// With no current activation, nothing is popped and the value is not passed on.
			if (context.ActivationStack.Current != null) {
				context.ExpressionStack.Pop(context);
				context.ExpressionStack.Peek().OnOperandEvaluated(context, value);
			}
		}

		public virtual void OnOperandEvaluated(EContext context, IValue value) {
			ExpressionState state = GetState(context);
			// The value goes into the slot of the operand being evaluated, and the counter moves
			// on; for example, the first operand fills slot 0 and the counter becomes 1.
			state[state.EvaluatingExpressionNumber] = value;
			state.EvaluatingExpressionNumber++;
		}

		protected void SetState(EContext context, ExpressionState state) {
			context.SetState(this, state);
		}

		protected ExpressionState GetState(EContext context) {
			return (ExpressionState)context.GetState(this);
		}

		bool skipInDebug = false;
		public bool SkipInDebug {
			get { return skipInDebug; }
			set { skipInDebug = value; }
		}

		public abstract void ToSource(CSContext context);

		/// <summary>
		/// C# computes arithmetic on char, byte, ubyte, short and ushort as int, where the
		/// interpreter keeps the narrow type. For such a type this writes "( (type) " and returns
		/// true, and the caller closes it with " )".
		/// </summary>
		protected bool NarrowingCastToSource(CSContext context) {
			if (!(Type is NumericalType) || ((NumericalType)Type).ValueRangeIndex >= ValueRangeIndex.Integer)
				return false;
			context.Write("( (");
			Type.ToSource(context);
			context.Write(") ");
			return true;
		}


		#region Miscellaneous

		internal AbstractExpression() { }

		#region Type checking

		TypeCheckState typeCheckState = new TypeCheckState();

		/// <summary>
		/// Records a type directly, without running TypeCheckHook.
		/// </summary>
		public void SetType(IType type) {
			typeCheckState.Begin();
			typeCheckState.End(type);
		}
		#endregion //Type checking

		#endregion //Miscellaneous
	}
}
