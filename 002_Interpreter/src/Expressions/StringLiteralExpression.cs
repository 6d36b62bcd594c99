/*
 * A string literal. Every evaluation calls CreateStringObject and pushes a reference to the result
 * onto the expression. Type checking returns the class named "String", and the C# output is the
 * escaped text inside quotes.
 */
using System.Text;

using Interpreter.CSharp;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.Expressions {
    internal class StringLiteralExpression : AbstractExpression {
        private string value;

        internal StringLiteralExpression(string value) {
            this.value = value;
        }

        public override void Evaluate(EContext context) {
            ReturnValueToExpression(context, new ObjectReferenceValue(ClassUtils.CreateStringObject(context, value)));
        }

        protected override IType TypeCheckHook(CContext context) {
            return context.GetClass("String");
        }

        /// <summary>
        /// Escapes backslashes, control characters and quotes so the text is a valid C# literal.
        /// </summary>
        public override void ToSource(CSContext context) {
            StringBuilder builder = new StringBuilder(value);
            // Backslashes are doubled first. Otherwise the backslashes added by the later
            // replacements would be doubled too: a tab would become \t and then \\t.
            builder.Replace("\\", "\\\\");
            builder.Replace("\0", "\\0");
            builder.Replace("\t", "\\t");
            builder.Replace("\r", "\\r");
            builder.Replace("\n", "\\n");
            builder.Replace("\"", "\\\"");
            using (new CSContext.StringInstantiator(context)) {
                context.Write("\"" + builder + "\"");
            }
        }
    }
}
