/*
 * An if statement with an optional else: FromTokens parses it, TypeCheckHook requires a boolean
 * condition, and ToSource writes it as C#. Execution is a two-step state machine. The first call
 * starts the condition on the expression stack. A later call reads the result from state[0] and
 * either pushes the chosen branch or moves to the next statement.
 */
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Parsing;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Tokens;
using Common.Documents.Tokens;
using Interpreter.CSharp;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Resolving;

namespace Interpreter.Statements
{
    internal class IfStatement : Statement
    {
        private IExpression expression;
        private Statement trueStatement;
        private Statement falseStatement;

        public override bool RequiresSemiColon => false;

        private void SetExpression(IExpression expression)
        {
            this.expression = expression;
        }

        /// <summary>
        /// Ends with a return only when both branches do. A missing else counts as not returning,
        /// so a method ending in "if (x) return 1;" is reported by Method.TypeCheck as missing a
        /// return.
        /// </summary>
        protected override bool EndWithReturnHook()
        {
            if (!trueStatement.EndWithReturn())
            {
                return false;
            }
            return falseStatement != null && falseStatement.EndWithReturn();
        }

        protected override void ExecuteHook(EContext context)
        {
            StatementState state = GetState(context);
            switch (state.Value)
            {
                case StatementState.State.Starting:
                    // The result is read back from state[0] on the next call, in the
                    // EvaluatingExpression case.
                    context.ExpressionStack.Init(context, expression, OnExpressionEvaluated);
                    state.Value = StatementState.State.EvaluatingExpression;
                    break;
                case StatementState.State.EvaluatingExpression:
                    // The cast to bool relies on TypeCheckHook having required a boolean
                    // condition.
                    if ((bool)(state[0] as IValue).Value)
                    {
                        // After a branch is pushed the state becomes Terminated. A false condition
                        // with no else instead moves straight to the next statement.
                        PushStatement(context, trueStatement);
                        state.Value = StatementState.State.Terminated;
                    }
                    else
                    {
                        if (falseStatement != null)
                        {
                            PushStatement(context, falseStatement);
                            state.Value = StatementState.State.Terminated;
                        }
                        else
                        {
                            SetStatementToNext(context);
                        }
                    }
                    break;
            }
        }

        protected override void TypeCheckHook(CContext context)
        {
            // Passed by ref so that TypeCheck can replace the expression.
            AbstractExpression.TypeCheck(context, ref expression);
            // A non-boolean condition is reported, but both branches are still checked.
            if (!(expression.Type is BooleanType))
            {
                context.AddEvent(new Error(ErrorId.IfStatementExpressionNotBoolean, expression.SourceInterval));
            }
            trueStatement.TypeCheck(context);
            if (falseStatement != null)
            {
                falseStatement.TypeCheck(context);
            }
        }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
        {
            // if
            iterator.Skip("if");
            // A missing "(" is reported and parsing continues.
            if (!iterator.SkipIfIs("("))
            {
                context.AddEvent(new Error(ErrorId.IfStatementMissingStartBracketBeforeExpression, iterator.Previous));
            }

            // ( <expression> )
            TokenCursor cursor = iterator.GetCursor();
            // The cursor is taken before the condition, so a missing ")" is reported across the
            // whole condition, up to the previous token.
            ParserUtils.RequestExpressionResolver(context, iterator, SetExpression);
            if (!iterator.SkipIfIs(")"))
            {
                context.AddEvent(new Error(ErrorId.IfStatementMissingEndBracketAfterExpression, iterator.GetToken(cursor), iterator.Previous));
            }

            // <Statement>
            trueStatement = ParserUtils.ParseStatement(context, iterator, false);

            // [ else <Statement> ]
            if (iterator.IsCurrent("else"))
            {
                // The else is consumed here, which attaches it to the nearest if.
                iterator.Next();
                falseStatement = ParserUtils.ParseStatement(context, iterator, false);
            }
            else
            {
                falseStatement = null;
            }
        }

        //if (<Expression>)
        //{
        //    <TrueStatement>
        //}
        //else
        //{
        //    <FalseStatement>
        //}
        internal override void ToSource(CSContext context)
        {
            // The condition is padded inside the brackets, as in "if ( x )".
            context.Write("if ( ");
            expression.ToSource(context);
            context.WriteLine(" )");
            using (context.CreateIndenter())
            {
                trueStatement.ToSource(context);
            }

            if (falseStatement != null)
            {
                context.WriteLine("else");
                using (context.CreateIndenter())
                {
                    falseStatement.ToSource(context);
                }
            }
        }
    }
}
