/*
 * Runs a statement again and again while a boolean condition holds, with the condition evaluated
 * before each pass. Parsing reads `while ( expr ) statement`, and the expression is set later by a
 * resolver callback. Type checking requires a boolean condition. At run time the statement moves
 * between evaluating the condition and pushing its body, using the base statement state. C# output
 * is a direct `while` loop.
 */
using System;
using System.Linq;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Parsing;
using Interpreter.Resolving;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Tokens;

namespace Interpreter.Statements
{
    internal class WhileStatement : Statement
    {
        private IExpression expression;
        private Statement statement;

        public override bool RequiresSemiColon
        {
            get { return false; }
        }

        #region Intializing

        private void SetExpression(IExpression expression)
        {
            this.expression = expression;
        }

        #endregion

        #region Executing

        protected override void ExecuteHook(EContext context)
        {
            StatementState state = GetState(context);

            switch (state.Value)
            {
                case StatementState.State.Starting:
                case StatementState.State.Iterating:
                    // The condition is evaluated again both at the start and after each body run,
                    // because Iterating falls through to the same case as Starting.
                    context.ExpressionStack.Init(context, this.expression, this.OnExpressionEvaluated);
                    // Slot 0 is selected as the place for the evaluated value, and it is read back
                    // as state[0] in the next case.
                    state.EvaluatingExpressionNumber = 0;
                    state.Value = StatementState.State.EvaluatingExpression;
                    break;
                case StatementState.State.EvaluatingExpression:
                    // This unboxes the stored value as a bool, so the condition must have produced
                    // a .NET bool.
                    bool result = (Boolean)((IValue)state[0]).Value;
                    if (result)
                    {
                        PushStatement(context, this.statement);
                        // Setting Iterating means the next call evaluates the condition again.
                        // Example: true, true, false runs the body twice and then leaves the loop.
                        state.Value = StatementState.State.Iterating;
                    }
                    else
                    {
                        // A false condition ends the loop without pushing the body.
                        SetStatementToNext(context);
                    }
                    break;
            }
        }

        #endregion

        #region TypeChecking

        protected override void TypeCheckHook(CContext context)
        {
            AbstractExpression.TypeCheck(context, ref this.expression);

            // A non-boolean condition is reported as an error, but the body is still type checked.
            if (!(this.expression.Type is BooleanType))
            {
                context.AddEvent(new Error(ErrorId.WhileStatementExpressionNotBoolean, this.expression.SourceInterval));
            }

            this.statement.TypeCheck(context);
        }

        #endregion

        #region FromTokens

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
        {
            iterator.Skip("while");

            if (!iterator.SkipIfIs("("))
            {
                context.AddEvent(new Error(ErrorId.WhileStatementMissingStartBracketBeforeExpression, iterator.Previous));
            }

            var startCursor = iterator.GetCursor();
            // The condition is resolved later through the SetExpression callback; bracket errors
            // are recorded without stopping the parse.
            ParserUtils.RequestExpressionResolver(context, iterator, this.SetExpression);

            if (!iterator.SkipIfIs(")"))
            {
                context.AddEvent(new Error(ErrorId.WhileStatementMissingEndBracketAfterExpression, iterator.GetToken(startCursor), iterator.Previous));
            }

            this.statement = ParserUtils.ParseStatement(context, iterator, false);
        }

        #endregion

        #region To Source

        internal override void ToSource(CSContext context)
        {
            LabelBlockStartToSource(context);
            // The condition is emitted unchanged, so the C# loop tests it before every pass, as
            // the interpreter does.
            context.Write("while ( ");
            this.expression.ToSource(context);
            context.WriteLine(" )");
            using (context.CreateIndenter())
            {
                LoopBodyToSource(context, this.statement);
            }
            LabelBlockEndToSource(context);
        }

        #endregion
    }
}
