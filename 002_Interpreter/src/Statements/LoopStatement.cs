/*
 * Runs a statement a fixed number of times, taken from an integer expression that is evaluated
 * once. Parsing reads `loop ( expr ) statement`, and the expression arrives through a resolver
 * callback. Type checking requires an integer expression. At run time the per-context state moves
 * from Starting to EvaluatingExpression, then to Iterating once OnExpressionEvaluated stores the
 * count, and the body is pushed once per remaining iteration. C# output stores the count in a
 * fresh variable and emits a counting for loop.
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
    internal class LoopStatement : Statement
    {
        private IExpression expression;
        private Statement statement;

        public override bool RequiresSemiColon
        {
            get { return false; }
        }

        internal void SetExpression(IExpression expression)
        {
            this.expression = expression;
        }

        internal override void Initialize(EContext context)
        {
            // Each execution context gets its own LoopStatementState, which holds the remaining
            // count.
            this.SetState(context, new LoopStatementState());
        }

        protected override void OnExpressionEvaluated(EContext context, IValue value)
        {
            LoopStatementState state = (LoopStatementState)this.GetState(context);

            // Get loop count
            state.LoopsLeft = (int)TypeUtils.CastValue(IntegerType.Type, value).Value;

            state.Value = StatementState.State.Iterating;
        }

        protected override void ExecuteHook(EContext context)
        {
            LoopStatementState state = (LoopStatementState)this.GetState(context);

            switch (state.Value)
            {
                
                case StatementState.State.Starting:
                    // The expression stack calls OnExpressionEvaluated when evaluation finishes;
                    // no case handles EvaluatingExpression, so the state only moves on when that
                    // callback sets Iterating.
                    context.ExpressionStack.Init(context, this.expression, this.OnExpressionEvaluated);
                    state.Value = StatementState.State.EvaluatingExpression;
                    break;
                case StatementState.State.Iterating:
                    // Example: a count of 3 pushes the body three times, with LoopsLeft going 3,
                    // 2, 1, 0, and then control moves to the next statement; a count of zero or
                    // below never runs the body.
                    if (state.LoopsLeft > 0)
                    {
                        this.PushStatement(context, this.statement);
                        state.LoopsLeft--;
                    }
                    else
                    {
                        this.SetStatementToNext(context);
                    }
                    break;
            }
        }

        class LoopStatementState : StatementState
        {
            private int loopsLeft;

            internal int LoopsLeft
            {
                get { return this.loopsLeft; }
                set { this.loopsLeft = value; }
            }
        }

        protected override void TypeCheckHook(CContext context)
        {
            AbstractExpression.TypeCheck(context, ref this.expression);

            // The type is tested with `is` rather than Equals, and the body is still checked after
            // this error so its errors are reported too.
            if (!(this.expression.Type is IntegerType))
            {
                context.AddEvent(new Error(ErrorId.LoopStatementExpressionNotInteger, this.expression.SourceInterval));
            }

            this.statement.TypeCheck(context);
        }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
        {
            iterator.Skip("loop");

            // A missing bracket is recorded as an error, and parsing goes on as if the bracket
            // were there.
            if (!iterator.SkipIfIs("("))
            {
                context.AddEvent(new Error(ErrorId.LoopStatementMissingStartBracketBeforeExpression, iterator.Previous));
            }

            var startCursor = iterator.GetCursor();
            // The expression is not parsed here; it is handed over later through the SetExpression
            // callback.
            ParserUtils.RequestExpressionResolver(context, iterator, this.SetExpression);

            if (!iterator.SkipIfIs(")"))
            {
                // The error covers the tokens from where the expression started to the last token
                // read.
                context.AddEvent(new Error(ErrorId.LoopStatementMissingEndBracketAfterExpression, iterator.GetToken(startCursor), iterator.Previous));
            }

            this.statement = ParserUtils.ParseStatement(context, iterator, false);
        }

        internal override void ToSource(CSContext context)
        {
            // Two fresh identifiers keep the count and the counter from clashing with other names
            // in the emitted code.
            String loopCountIdentifier = context.newIdentifier();
            String iterationIdentifier = context.newIdentifier();

            LabelBlockStartToSource(context);
            context.WriteLine("// loop-emulation");
            this.expression.Type.ToSource(context);
            context.Write(" " + loopCountIdentifier + " = ");
            this.expression.ToSource(context);
            context.WriteLine(";");

            context.WriteLine();

            context.Write("for ( ");
            this.expression.Type.ToSource(context);
            // Example: `loop (n) s` becomes `T a = n;` followed by `for ( T b = 0; b < a; b++ )`
            // and the body, where T is the emitted name of the expression's type; n is evaluated
            // only once, as in the interpreter.
            context.WriteLine(" " + iterationIdentifier + " = 0; " + iterationIdentifier + " < " + loopCountIdentifier + "; " + iterationIdentifier + "++ )");
            using (context.CreateIndenter())
            {
                LoopBodyToSource(context, this.statement);
            }
            LabelBlockEndToSource(context);
        }
    }
}
