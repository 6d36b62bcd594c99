/*
 * Checks an assertion written as [expression] at run time. Parsing reads the bracketed expression,
 * and type checking requires it to be boolean. Execution takes two steps: the first call starts
 * evaluating the expression and returns, and a later call, once the result is in the statement
 * state, either raises a runtime error or moves on to the next statement.
 */
using System;
using System.Linq;
using Interpreter.Expressions;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Expressions.Operators;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.Resolving;
using Interpreter.State.Values;
using Interpreter.Tokens;
using Interpreter.Parsing;
using Interpreter.CSharp;
using Common;

namespace Interpreter.Statements
{
    class InvariantStatement : Statement
    {
        private IExpression expression;

        /// <summary>
        /// The closing bracket ends the statement, so no semicolon follows.
        /// </summary>
        public override bool RequiresSemiColon
        {
            get { return false; }
        }

        private void SetExpression(IExpression expression)
        {
            this.expression = expression;
        }

        protected override void ExecuteHook(EContext context)
        {
            StatementState state = GetState(context);
            // A counter below 1 means the result is not stored yet; OnExpressionEvaluated puts it
            // at key 0 and raises the counter to 1.
            if (state.EvaluatingExpressionNumber < 1)
            {
                context.ExpressionStack.Init(context, expression, OnExpressionEvaluated);
                return;
            }

            // Key 0 holds the single evaluated result, which type checking required to be boolean.
            Boolean result = (Boolean)((IValue)state[0]).Value;
            if (!result)
                BrokenInvariant(context);

            SetStatementToNext(context);
        }

        private void BrokenInvariant(EContext context)
        {
            RuntimeError runtimeError = new RuntimeError();
            runtimeError.Error = new Error(ErrorId.InvariantFailed, SourceInterval);
            // The thrown error carries this statement's source interval, so the report points at
            // the failed invariant.
            throw runtimeError;
        }

        protected override void TypeCheckHook(CContext context)
        {
            AbstractExpression.TypeCheck(context, ref expression);

            if (expression.Type != BooleanType.Type)
                context.AddEvent(new Error(ErrorId.InvariantExpressionNotBoolean, expression.SourceInterval));
        }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
        {
            iterator.Skip("[");
            ParserUtils.RequestExpressionResolver(context, iterator, SetExpression);
            iterator.Skip("]");
        }
    }
}
