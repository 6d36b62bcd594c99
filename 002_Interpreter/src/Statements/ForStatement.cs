/*
 * For-loop statement. FromTokensHook reads the optional declaration, condition and incrementation
 * inside the parentheses and then the body, recording an error for each missing bracket or
 * semicolon and carrying on. Type checking and execution each wrap the loop in its own local
 * scope, so a variable from the declaration is seen by the other parts and gone afterwards.
 * ExecuteHook runs as a resumable state machine that returns after pushing each part, so the
 * executor can run that part and call back in.
 */
using Common.Documents.Tokens;
using Interpreter.CSharp;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Parsing;
using Interpreter.Resolving;
using Interpreter.Tokens;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.Statements
{
	internal class ForStatement : Statement
	{
		private Statement declaration;
		private IExpression expression;
		private Statement incrementation;
		private Statement statement;

		public ForStatement()
		{

		}

		public override bool RequiresSemiColon
		{
			get
			{
				return false;
			}
		}

		public void SetExpression(IExpression expression)
		{
			this.expression = expression;
		}

		/// <summary>
		/// The scope entered here is left in Cleanup, so declaration variables last across all
		/// iterations but not beyond the loop.
		/// </summary>
		internal override void Initialize(EContext context)
		{
			base.Initialize(context);
			context.EnterLocalScope();
		}

		internal override void Cleanup(EContext context)
		{
			context.ExitLocalScope(context);
		}

		/// <summary>
		/// Trace: Starting pushes the declaration and moves to Initialized; Initialized starts the
		/// condition and moves to EvaluatingExpression; a true result pushes the body and moves to
		/// Iterating; Iterating pushes the incrementation and goes back to Initialized. An absent
		/// declaration or incrementation falls through to the condition step.
		/// </summary>
		protected override void ExecuteHook(EContext context)
		{
			var state = this.GetState(context);
			switch (state.Value)
			{
				// init
				case StatementState.State.Starting:
					if (this.declaration != null)
					{
						this.PushStatement(context, this.declaration);
						state.Value = StatementState.State.Initialized;
						return;
					}
					break;
				case StatementState.State.Initialized:
					break;
				// check expression
				case StatementState.State.EvaluatingExpression:
					this.HandleExpressionResult(context, state);
					return;
				case StatementState.State.Iterating:
					if (this.incrementation != null)
					{
						this.PushStatement(context, this.incrementation);
						state.Value = StatementState.State.Initialized;
						return;
					}
					break;
				default:
					return;
			}

			// push
			state.EvaluatingExpressionNumber = 0;
			// EvaluatingExpressionNumber was reset to 0 just above, before this condition
			// evaluation; HandleExpressionResult reads the outcome from state[0].
			if (this.expression != null)
			{
				context.ExpressionStack.Init(context, this.expression, this.OnExpressionEvaluated);
				state.Value = StatementState.State.EvaluatingExpression;
				return;
			}
			// A missing condition counts as true and is handled at once, so the loop never leaves
			// through the false branch of HandleExpressionResult.
			this.OnExpressionEvaluated(context, PrimitiveValue.Create(BooleanType.Type, true));
			this.HandleExpressionResult(context, state);
		}

		private void HandleExpressionResult(EContext context, StatementState state)
		{
			// pop
			var result = ((IValue)state[0]).Value;
			if ((bool)result)
			{
				this.PushStatement(context, this.statement);
				state.Value = StatementState.State.Iterating;
			}
			else
			{
				SetStatementToNext(context);
			}
		}

		protected override void TypeCheckHook(CContext context)
		{
			context.Scopes.EnterLocalScope();
			if (this.declaration != null)
			{
				this.declaration.TypeCheck(context);
			}
			if (this.expression != null)
			{
				AbstractExpression.TypeCheck(context, ref this.expression);
				// The condition must be BooleanType; otherwise an error is recorded at the
				// condition's interval and the remaining parts are still checked.
				if (!(this.expression.Type is BooleanType))
				{
					context.AddEvent(new Error(ErrorId.ForStatementExpressionNotBoolean, this.expression.SourceInterval));
				}
			}
			if (this.incrementation != null)
			{
				this.incrementation.TypeCheck(context);
			}
			this.statement.TypeCheck(context);
			context.Scopes.ExitLocalScope();
		}

		protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
		{
			iterator.Skip("for");
			if (!iterator.SkipIfIs("("))
			{
				context.AddEvent(new Error(ErrorId.ForStatementMissingStartBracketBeforeDeclaration, iterator.CurrentTextInterval));
			}
			// declaration
			if (!iterator.IsCurrent(TokenType.Delimiter, ";"))
			{
				this.declaration = ParserUtils.ParseStatement(context, iterator, false);
			}
			else
			{
				this.declaration = null;
				iterator.Skip(";");
			}
			// expression
			if (!iterator.IsCurrent(TokenType.Delimiter, ";"))
			{
				// The condition is delivered later through SetExpression rather than being
				// returned here.
				ParserUtils.RequestExpressionResolver(context, iterator, this.SetExpression);
			}
			else
			{
				this.expression = null;
			}
			if (!iterator.SkipIfIs(";"))
			{
				context.AddEvent(new Error(ErrorId.ForStatementMissingSemiColonAfterExpressionPart, iterator.CurrentTextInterval));
			}
			// incrementation
			if (!iterator.IsCurrent(TokenType.Delimiter, ")"))
			{
				this.incrementation = ParserUtils.ParseStatement(context, iterator, true);
			}
			else
			{
				this.incrementation = null;
			}
			if (!iterator.SkipIfIs(")"))
			{
				context.AddEvent(new Error(ErrorId.ForStatementMissingEndBracketAfterIncrementPart, iterator.CurrentTextInterval));
			}
			// statement
			this.statement = ParserUtils.ParseStatement(context, iterator, false);
		}

        internal override void ToSource(Interpreter.CSharp.CSContext context)
        {
            // The loop's names are kept in their own CSContext scope, matching the scope used
            // during type checking.
            context.Scopes.EnterLocalScope();
            LabelBlockStartToSource(context);
            context.Write("for ( ");
            // UndoNewLine keeps the declaration on the for line; an empty declaration is written
            // as a lone ";".
            if (declaration != null) 
            {
                declaration.ToSource(context);
                context.UndoNewLine();
            }
            else
            {
                context.Write(";");
            }
            context.Write(" ");
            if (expression != null)
            {
                expression.ToSource(context);
            }
            context.Write(";");

            // The incrementation is written as a statement, so its trailing newline and semicolon
            // are removed to fit the shape for ( declaration; condition; increment ).
            if (incrementation != null)
            {
                context.Write(" ");
                incrementation.ToSource(context);
                context.UndoNewLine();
                context.UndoSemiColon();
            }
            context.WriteLine(" )");

            using (context.CreateIndenter())
            {
                LoopBodyToSource(context, statement);
            }
            LabelBlockEndToSource(context);
            context.Scopes.ExitLocalScope();
        }
	}
}
