/*
 * Represents a break statement with an optional label. Parsing reads the label, and execution asks
 * the statement stack to break either to that label or out of the innermost breakable statement.
 * C# generation emits either break or a goto.
 */
using Common;
using Common.Documents;

using Interpreter;
using Interpreter.Tokens;
using Interpreter.Parsing;
using Interpreter.Resolving;
using Interpreter.Execution;
using Interpreter.Compilation;
using Interpreter.State;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Statements;
using Interpreter.CSharp;
using Interpreter.Native;

namespace Interpreter.Statements
{
    internal class BreakStatement : Statement
    {
        private string label;

        internal BreakStatement()
        {
            label = null;
        }

        public override bool RequiresSemiColon { get { return true; } }

        protected override void ExecuteHook(EContext context)
        {
            if (label != null)
            {
                context.StatementStack.Break(context, label);
            }
            else
            {
                context.StatementStack.Break(context);
            }
        }

        protected override void TypeCheckHook(CContext context)
        {
        }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
        {
            iterator.Skip("break");
            // Only an identifier directly after break is taken as the label, and the trailing
            // semicolon is left unconsumed here. Nothing in this class checks that the label names
            // an enclosing statement.
            if (iterator.IsCurrent(SourceTokenType.Identifier))
            {
                label = iterator.Current.Value;
                iterator.Next();
            }
        }

        internal override void ToSource(CSContext context)
        {
            // A labelled break goes past the end of its loop (see Statement.LabelBlockEndToSource).
            if (label != null)
            {
                // C# has no labelled break, so break outer becomes goto _ps_break_outer;.
                context.WriteLine("goto _ps_break_" + label + ";");
            }
            else
            {
                context.WriteLine("break;");
            }
        }
    }
}
