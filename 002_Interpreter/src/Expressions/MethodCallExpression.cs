using System;
using System.Collections.Generic;
using Common.Documents;
using Interpreter.Execution;
using Interpreter.Parsing;
using Common;
using Interpreter.Methods;
using Interpreter.Objects;
using Interpreter.State.Values;
using Interpreter.Tokens;
using Interpreter.State.Types;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Interpreter.CSharp;
using Interpreter.State.Variables;
using Interpreter.Native;

namespace Interpreter.Expressions
{
	/// <summary>
	/// Runs a call one step per tick: each actual parameter in turn, then the call itself, then the
	/// return value handoff.
	/// </summary>
	internal class MethodCallExpression : AbstractExpression
	{
		NameSourceInterval name;
		List<IExpression> parameterExpressions;

		public MethodCallExpression(NameSourceInterval name)
		{
			this.name = name;
			this.parameterExpressions = new List<IExpression>();
		}

		internal NameSourceInterval Name
		{
			get
			{
				return this.name;
			}
		}

		internal List<IExpression> ActualParameters
		{
			get
			{
				return this.parameterExpressions;
			}
		}

		public void AddActualParameter(IExpression parameter)
		{
			this.parameterExpressions.Add(parameter);
		}

		public override void Initialize(EContext context)
		{
			// The pending dot qualifier is saved and cleared so parameter expressions resolve
			// their own names unqualified. It is restored only when the method itself is resolved.
			MethodCallExpressionState state = new MethodCallExpressionState();
			state.DotMemento = context.GetDotMemento();
			context.ClearDot();
			SetState(context, state);
		}

		public override void Evaluate(EContext context)
		{
			MethodCallExpressionState state = (MethodCallExpressionState)GetState(context);


			// If the actual parameters have not been evaluated, then 
			// start with evaluating the first actual parameter.
			//
			if (state.EvaluatingExpressionNumber < parameterExpressions.Count)
			{
				context.ExpressionStack.Push(context, parameterExpressions[state.EvaluatingExpressionNumber]);
				return;
			}

			// When all actual parameters has been evaluated push method-values on the 
			// memory stack. Then call the method.
			// Cannot use elseif here since a method with no parameter only executes this
			// if-statement once.
			//
			if (state.HasCalled == false)
			{
				// All actual parameters has been evaluated, push method data onto stack
				// and start executing method.
				//
				context.SetDotMemento(state.DotMemento);
				// Resolution happens again at run time with the dot restored, so a qualified call
				// binds to the qualifying object.
				ResolvedMethod resolved = context.ResolveMethod(name, parameterExpressions, false);
				Instance instance;
				if (resolved.Method.IsNative == true)
				{
					// The native lookup replaces resolved, so the instance found by the first
					// lookup is copied onto the new result.
					instance = resolved.Instance;
					resolved = GlobalNativeMethods.I.ResolveMethod(resolved.Method.Class, resolved.Method is Constructor ? null : name, parameterExpressions);
					resolved.Instance = instance;
				}

				List<IValue> actualParameters = new List<IValue>();
				for (int i = 0; i < parameterExpressions.Count; i++)
				{
					// Slots 0..Count-1 of the state hold the evaluated parameters in source order.
					actualParameters.Add((IValue)state[i]);
				}

				if (resolved.Method is NativeMethod)
				{
					// A native method returns its value here at once, so it is handed back in this
					// same tick.
					IValue returnValue = GlobalNativeMethods.I.DispatchNativeMethod(context, resolved.Instance, resolved.Method, actualParameters);
					ReturnValueToExpression(context, returnValue);

				}
				else
				{
					// A non-native method runs as its own execution; its return value is read from
					// slot Count on a later tick.
					resolved.Method.Invoke(context, resolved.Instance, actualParameters);
				}
				// Makes the next tick skip to handing back the stored return value.
				state.HasCalled = true;
				return;
			}

			ReturnValueToExpression(context, (IValue)state[parameterExpressions.Count]);
		}


		protected override Interpreter.State.Types.IType TypeCheckHook(Interpreter.Compilation.CContext context)
		{
			// If the actual parameter expressions is using "." to refer to a call stack then
			// temporarily disable it while evaluating them.

			using (new ParserContext.DotResetter(context))
			{
				AbstractExpression.TypeCheck(context, this.parameterExpressions);
			}


			// Check that no actual parameter is a dotless class name literal, like e.g
			// MyClass.Test(obj2, SomeClass, obj3); where SomeClass if failing.
			//
			foreach (var expr in this.parameterExpressions)
			{
				if (expr is LiteralClassExpression)
				{
					Error error = new Error(ErrorId.ClassNameIsNotLegalParameter, expr.SourceInterval);
					error.AddDetail(((LiteralClassExpression)expr).ClassName.Text);
					context.AddEvent(error);
				}
			}

			// Null means no matching method. For "super" and "this" calls the error is worded as a
			// constructor failure.
			ResolvedMethod resolved = context.ResolveMethod(name, this.parameterExpressions, false);

			if (resolved != null)
			{
				return resolved.Method.ReturnType;
			}

			if (name.Text == "super")
			{
				context.AddEvent(new Error(ErrorId.CannotResolveConstructorInSuperClass, this.sourceInterval));
			}
			else if (name.Text == "this")
			{
				context.AddEvent(new Error(ErrorId.CannotResolveConstructor, this.sourceInterval));
			}
			else
			{
				Error error = new Error(ErrorId.UnknownMethod, sourceInterval);
				error.AddDetail(name.Text);
				context.AddEvent(error);
			}

			// Returned after the error is reported, in place of a real return type.
			return ErrorPseudoType.Type;
		}

		public void FromTokens(SourceTokenIterator iterator)
		{
			throw new NotImplementedException();
		}

		public override void ToSource(CSContext context)
		{
			ResolvedMethod resolved = context.ResolveMethod(name, this.parameterExpressions, false);
			context.WriteMethodCallName(resolved);
			context.Write("(");
			ToSourceActualParameters(context);
			context.Write(")");
		}

		/// <summary>
		/// Writes "( a, b )"-style spacing for parameters a and b; with no parameters only the
		/// surrounding "()" is written.
		/// </summary>
		internal void ToSourceActualParameters(CSContext context)
		{
			if (this.parameterExpressions.Count > 0)
			{
				context.Write(" ");
				for (int i = 0; i < this.parameterExpressions.Count; i++)
				{
					this.parameterExpressions[i].ToSource(context);
					if (i < this.parameterExpressions.Count - 1)
						context.Write(", ");

				}
				context.Write(" ");
			}
		}

		/// <summary>
		/// DotMemento keeps the qualifier saved at Initialize; HasCalled tells whether the next
		/// tick only hands back the return value.
		/// </summary>
		class MethodCallExpressionState : ExpressionState
		{
			internal MethodCallExpressionState()
			{
				DotMemento = null;
				HasCalled = false;
			}

			internal EDotMemento DotMemento { get; set; }
			internal bool HasCalled { get; set; }
		}
	}
}
