/*
 * Sink at the bottom of an expression evaluation that captures the final value. The top-level
 * expression hands its result over through OnOperandEvaluated; Evaluate then pops this node and
 * raises ExpressionEvaluated with that value. Type is null until a value arrives. Members that
 * have no meaning for a sink do nothing, and those for source output and source intervals throw.
 */
using System;
using Interpreter.State.Values;
using Interpreter.Execution;
using Interpreter.Compilation;
using Interpreter.State.Types;
using Common.Documents;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Objects;
using Interpreter.CSharp;

namespace Interpreter.Expressions {
	internal partial class ResultExpression : IExpression {
		IValue result;

		internal IValue Result { get { return result; } }

		public IType Type {
			// Null until OnOperandEvaluated has stored a value.
			get { return result?.Type; }
		}

		public void Initialize(EContext context) {
		}

		public ExpressionTargetType EvaluationTargetType {
			set { }
		}

		public bool CanEvaluateToReference() {
			return false;
		}

		public void TypeCheck(CContext context) {
		}

		public void ToSource(CSContext context) {
			throw new NotSupportedException();
		}

		public TextFileInterval SourceInterval {
			get { return null; }
			set { throw new NotSupportedException(); }
		}

		public void Cleanup(EContext context) {
			context.RemoveState(this);
		}

		public event ExpressionEvaluatedHandler ExpressionEvaluated;

		public void Evaluate(EContext context) {
			context.ExpressionStack.Pop(context);
			if (ExpressionEvaluated != null) {
				// The handler receives the value stored most recently by OnOperandEvaluated.
				ExpressionEvaluated(context, result);
			}
			// Clearing the handlers means a later Evaluate does not call earlier subscribers
			// again.
			ExpressionEvaluated = null;
		}

		public void OnOperandEvaluated(EContext context, IValue value) {
			result = value;
		}

		public bool SkipInDebug {
			get { return true; }
			set { throw new NotSupportedException(); }
		}
	}
}
