/*
 * A continue statement with an optional label. Parsing reads the keyword and, if present, an
 * identifier. Execution unwinds the statement stack to the matching loop. The C# output is either
 * a plain continue or a goto to a per-label target.
 */
using Interpreter.CSharp;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.Tokens;

namespace Interpreter.Statements {
    internal class ContinueStatement : Statement {
        private string label;

        internal ContinueStatement() {
            label = null;
        }

        public override bool RequiresSemiColon { get { return true; } }

        protected override void ExecuteHook(EContext context) {
            if (label != null) {
                context.StatementStack.Continue(context, label);
            } else {
                context.StatementStack.Continue(context);
            }
        }

        protected override void TypeCheckHook(CContext context) { }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context) {
            iterator.Skip("continue");
            // Only an identifier token is taken as the label; anything else leaves the continue
            // unlabelled.
            if (iterator.IsCurrent(SourceTokenType.Identifier)) {
                label = iterator.Current.Value;
                iterator.Next();
            }
        }

        /// <summary>
        /// A labelled continue goes to the end of its loop's body (see Statement.LoopBodyToSource).
        /// </summary>
        internal override void ToSource(CSContext context) {
            if (label != null) {
                // Example: the label "outer" produces "goto _ps_continue_outer;".
                context.WriteLine("goto _ps_continue_" + label + ";");
                return;
            }
            context.WriteLine("continue;");
        }
    }
}
