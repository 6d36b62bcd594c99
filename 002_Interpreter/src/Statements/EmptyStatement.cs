/*
 * A statement that does nothing. Executing it just moves on to the next statement, type checking
 * has nothing to check, and it is written out as a lone semicolon.
 */
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.Tokens;
using Interpreter.CSharp;

namespace Interpreter.Statements
{
    internal class EmptyStatement : Statement
    {
        public override bool RequiresSemiColon => true;

        protected override void ExecuteHook(EContext context)
        {
            SetStatementToNext(context);
        }

        protected override void TypeCheckHook(CContext context)
        {
        }

        public override void FromTokens(SourceTokenIterator iterator, CContext context)
        {
            FromTokensHook(iterator, context);
            // The hook consumes nothing, so the interval is that of the current token, marking
            // where the empty statement stands.
            SourceInterval = iterator.Current.SourceInterval;
        }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
        {
        }

        internal override void ToSource(CSContext context)
        {
            context.WriteLine(";");
        }
    }
}
