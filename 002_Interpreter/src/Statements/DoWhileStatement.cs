/*
 * Parses, type-checks, runs and translates do ... while loops. Execution is a state machine
 * resumed once per step: it pushes the body first, then starts evaluating the condition on the
 * expression stack, and on the next step either leaves the loop or pushes the body again. The
 * condition is supplied through the SetExpression callback when the expression resolver finishes,
 * so it may be set after FromTokensHook returns.
 */
using System;
using System.Linq;
using Common;
using Common.Documents;
using Common.Documents.Tokens;

using Interpreter;
using Interpreter.Tokens;
using Interpreter.Parsing;
using Interpreter.Resolving;
using Interpreter.Execution;
using Interpreter.Compilation;
using Interpreter.State;
using Interpreter.Statements;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Methods;
using Interpreter.Objects;
using Interpreter.Expressions;
using Interpreter.Native;
using Interpreter.CSharp;
using Interpreter.Compilation.Events;

namespace Interpreter.Statements
{
    internal class DoWhileStatement: Statement
    {
        public override bool RequiresSemiColon
        {
            get { return true; }
        }

        private IExpression expression;

        private Statement statement;

        private void SetExpression(IExpression expression)
        {
            this.expression = expression;
        }

        /// <summary>
        /// Trace for do x++; while (x &lt; 3); with x = 0: the body runs and x becomes 1, 2 and
        /// then 3. The condition is true twice and false once, so the body runs three times before
        /// control moves on.
        /// </summary>
        protected override void ExecuteHook(EContext context)
        {
            StatementState state = GetState(context);
            switch (state.Value)
            {
                case StatementState.State.Starting:
                    PushStatement(context, statement);
                    state.Value = StatementState.State.Iterating;
                    break;
                case StatementState.State.Iterating:
                    context.ExpressionStack.Init(context, expression, new ExpressionEvaluatedHandler(OnExpressionEvaluated));
                    // The condition result is read from state[0], matching the evaluation number 0
                    // set here.
                    state.EvaluatingExpressionNumber = 0;
                    state.Value = StatementState.State.EvaluatingExpression;
                    break;
                case StatementState.State.EvaluatingExpression:
                    if (!(bool)((IValue)state[0]).Value)
                    {
                        SetStatementToNext(context);
                    }
                    else
                    {
                        PushStatement(context, statement);
                        state.Value = StatementState.State.Iterating;
                    }
                    break;
            }
        }

        protected override void TypeCheckHook(CContext context)
        {
            // The condition is checked first and may be replaced through the ref. A non-boolean
            // condition is reported, but the body is still checked so its errors also appear.
            AbstractExpression.TypeCheck(context, ref expression);
            if (!(expression.Type is BooleanType))
            {
                context.AddEvent(new Error(ErrorId.DoWhileStatementExpressionNotBoolean, expression.SourceInterval));
            }
            statement.TypeCheck(context);
        }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
        {
            iterator.Skip("do");
            statement = ParserUtils.ParseStatement(context, iterator, false);
            if (!iterator.SkipIfIs("while"))
            {
                context.AddEvent(new Error(ErrorId.DoWhileStatementMissingWhileAfterStatement, iterator.Previous));
            }
            if (!iterator.SkipIfIs("("))
            {
                context.AddEvent(new Error(ErrorId.DoWhileStatementMissingStartBracketBeforeExpression, iterator.Previous));
            }
            // The cursor marks where the condition starts, so a missing ) is reported over the
            // span from there to the last token read. Each missing token only adds an error, and
            // parsing goes on.
            TokenCursor cursor = iterator.GetCursor();
            ParserUtils.RequestExpressionResolver(context, iterator, new SetExpressionDelegate(SetExpression));
            if (!iterator.SkipIfIs(")"))
            {
                context.AddEvent(new Error(ErrorId.DoWhileStatementMissingEndBracketAfterExpression, iterator.GetToken(cursor), iterator.Previous));
            }
        }
        
        internal override void ToSource(CSContext context)
        {
            // do
            LabelBlockStartToSource(context);
            context.Write("do");
            // A compound body brings its own braces; any other body is wrapped in braces here.
            if (statement is CompoundStatement)
            {
                context.WriteLine();
                using (context.CreateIndenter())
                {
                    LoopBodyToSource(context, statement);
                }
            }
            else
            {
                context.WriteLine(" {");
                using (context.CreateIndenter())
                {
                    LoopBodyToSource(context, statement);
                }
                context.WriteLine("}");
            }
            // Removing the newline after the closing brace puts while on the same line, giving
            // output such as } while ( x < 3 );.
            context.UndoNewLine();
            // while (expression);
            context.Write(" while ( ");
            expression.ToSource(context);
            context.WriteLine(" );");
            LabelBlockEndToSource(context);
        }
    }
}
