/*
 * Expression that stands for a class itself rather than an instance; its type is the class, and
 * evaluating it yields a ClassValue, loading the class first when needed.
 */
using Interpreter.State.Values;
using Interpreter.Objects;
using Interpreter.State.Types;
using Interpreter.Execution;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State;
using Common.Documents;
using Interpreter.Parsing;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;

using Interpreter.CSharp;

namespace Interpreter.Expressions {
	internal class LiteralClassExpression : AbstractExpression {
		Class theClass;

		protected override IType TypeCheckHook(CContext context) {
			return theClass;
		}

		internal LiteralClassExpression(Class theClass) {
			this.theClass = theClass;
		}

		internal NameSourceInterval ClassName { get { return theClass.Name; } }

		public override void Initialize(EContext context) {
			base.Initialize(context);
			ExpressionState state = GetState(context);
			// A class that is already loaded starts at step 1, so Evaluate skips loading.
			if (theClass.IsLoaded) {
				state.EvaluatingExpressionNumber = 1;
			}
			else {
				theClass.Initialize(context);
			}
		}

		public override void Evaluate(EContext context) {
			ExpressionState state = GetState(context);
			switch (state.EvaluatingExpressionNumber) {
				case 0:
					// If Load returns false, the step stays at 0, so a later Evaluate call tries
					// to load again.
					if (!theClass.Load(context))
						break;
					state.EvaluatingExpressionNumber = 1;
					goto case 1;
				case 1:
					ReturnValueToExpression(context, new ClassValue(theClass));
					break;
			}
		}

		public override void ToSource(CSContext context) {
			context.WriteClassName(theClass.Name);
		}
	}
}
