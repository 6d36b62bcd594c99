/*
 * Return statement with an optional value. Parsing records where the return keyword sits, so
 * errors can point at it, and leaves the value to arrive later through SetExpression. Type
 * checking compares the value with the enclosing method's return type, and execution first
 * evaluates the value and then hands it to the activation stack.
 */
using Common;
using Common.Documents;
using Common.Documents.Tokens;
using Interpreter.CSharp;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Parsing;
using Interpreter.State.Types;
using System;
using Interpreter.Tokens;
using Interpreter.State.Values;
using Interpreter.Resolving;

namespace Interpreter.Statements
{
	internal class ReturnStatement : Statement
	{
		private IExpression expression;
		private TextFileInterval returnSourceInterval;

		internal ReturnStatement()
		{
			this.expression = null;
		}

		public override bool RequiresSemiColon
		{
			get
			{
				return true;
			}
		}

		internal void SetExpression(IExpression expression)
		{
			this.expression = expression;
		}

		protected override void ExecuteHook(EContext context)
		{
			var state = this.GetState(context);
			if (this.expression != null)
			{
				// The first call starts evaluation and returns; once the evaluation callback has
				// run and EvaluatingExpressionNumber is 1 or more, the next call returns the value
				// from state[0].
				if (state.EvaluatingExpressionNumber < 1)
				{
					context.ExpressionStack.Init(context, this.expression, this.OnExpressionEvaluated);
					return;
				}
				else
				{
					context.ActivationStack.Return(context, (IValue)state[0]);
				}
			}
			else
			{
				context.ActivationStack.Return(context);
			}
		}

		protected override void TypeCheckHook(CContext context)
		{
			if (!context.Scopes.InsideMethod())
			{
				context.AddEvent(new Error(ErrorId.ReturnStatementOutsideMethod, returnSourceInterval));
			}
			else
			{
				// A null return type marks a constructor, where only a bare return is allowed.
				if (context.Scopes.CurrentMethod.ReturnType == null)
				{
					// constructor
					if (this.expression != null)
					{
						context.AddEvent(new Error(ErrorId.ConstructorCannotReturnAnything, returnSourceInterval));
					}
				}
				else
				{
					// normal method
					if (this.expression != null)
					{
						AbstractExpression.TypeCheck(context, ref this.expression);
						if (TypeUtils.CanAssignToType(context.Scopes.CurrentMethod.ReturnType, this.expression.Type) == false)
						{
							context.AddEvent(
								new Error(ErrorId.ReturnExpressionTypeDoesNotMatchReturnTypeOfMethod, 
								this.expression.SourceInterval));
						}
					}
					else
					{
						// In a method with a return type, a bare return is accepted only when that
						// type is VoidType.Type.
						if (context.Scopes.CurrentMethod.ReturnType != VoidType.Type)
						{
							context.AddEvent(new Error(ErrorId.MethodMustReturnSomething, returnSourceInterval));
						}
					}
				}
			}
		}

		protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
		{
			this.returnSourceInterval = iterator.Current.SourceInterval;
			iterator.Skip("return");
			// The trailing ";" is not consumed here; RequiresSemiColon reports that the statement
			// needs one.
			if (!iterator.IsCurrent(";"))
			{
				ParserUtils.RequestExpressionResolver(context, iterator, this.SetExpression);
			}
		}

		internal override void ToSource(CSContext context)
		{
			context.Write("return");
			if (this.expression != null)
			{
				context.Write(" ");
				this.expression.ToSource(context);
			}
			context.WriteLine(";");
		}
	}
}
