using System.Collections.Generic;
using Interpreter.Expressions;
using Common.Documents;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Common;

namespace Interpreter.Execution
{
	/// <summary>
	/// Expressions that are partly evaluated; the top one is what the next tick advances.
	/// </summary>
	class ExpressionStack
	{
		private Stack<IExpression> stack;

		internal ExpressionStack()
		{
			this.stack = new Stack<IExpression>();

		}

		/// <summary>
		/// Runs to completion in one call. The ResultExpression pushed beneath the expression marks
		/// the end, and the loop stops once it is on top again.
		/// </summary>
		internal IValue EvaluateImmediately(EContext context, IExpression expression)
		{
			Init(context, expression, null);
			while (!this.stack.Empty() && !(this.stack.Peek() is ResultExpression))
			{
				Tick(context);
			}
			ResultExpression result = (ResultExpression)this.stack.Pop();

			return result.Result;
		}
            

		/// <summary>
		/// The ResultExpression sits below the expression and receives its final value; the
		/// optional handler is notified through it.
		/// </summary>
		internal void Init(EContext context, IExpression expression, ExpressionEvaluatedHandler handler)
		{
			ResultExpression resultExpr = new ResultExpression();
			if (handler != null)
				resultExpr.ExpressionEvaluated += handler;

			this.stack.Push(resultExpr);
			Push(context, expression);
		}


        /// <summary>
        ///     Pushes the specified expression onto the stack.
        /// </summary>
        /// <param name="context">
        ///     <para>The execution context that the associated expression can access.</para>
        /// </param>
		internal void Push(EContext context, IExpression expression)
		{
			this.stack.Push(expression);
			expression.Initialize(context);
		}

		internal int Count { get { return this.stack.Count; } }

		internal IExpression Pop(EContext context)
		{
			IExpression retval = this.stack.Pop();
			// The expression's state is removed before its Cleanup runs.
			context.RemoveState(retval);
			retval.Cleanup(context);
			return retval;
		}

		internal IExpression Peek()
		{
			return this.stack.Peek();
		}

        /// <summary>
        ///     Executes the next step on the current expression.
        /// </summary>
        /// <remarks>
        ///     Each kind of expression performs set of smaller steps in order
        ///     to be able to perform the complete execution of the expression.
        /// </remarks>
        /// <returns>
        ///     The expression that was executed during the call of this method.
        /// </returns>
		internal IDebugable Tick(EContext context)
		{
			IExpression expression = this.stack.Peek();
			// Recorded before Evaluate, so it still names the expression if evaluation throws.
			context.Process.WasExecuting = expression;
			expression.Evaluate(context);
			return expression;
		}

		/// <summary>
		/// Stack.ToArray yields the top first, so this finds the innermost expression that has a
		/// file path. Returns null if none has one.
		/// </summary>
		internal TextFileInterval LastUserSourceLocation()
		{
			foreach(IExpression expr in this.stack.ToArray())
			{
				TextFileInterval retval = expr.SourceInterval;
				if (retval != null && retval.Path != null)
					return retval;
			}
			return null;
		}
	}
}
