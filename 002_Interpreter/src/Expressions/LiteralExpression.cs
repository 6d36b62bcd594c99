/*
 * Wraps a fixed value as an expression. Evaluating it hands the stored value back unchanged, type
 * checking reports the value's own type, and C# output is left to the value itself.
 */
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Values;
using CSharpProxy;
using Interpreter.CSharp;

namespace Interpreter.Expressions
{
    internal class LiteralExpression : AbstractExpression
    {
        private IValue value;

        internal LiteralExpression(IValue value)
        {
            this.value = value;
        }

        public IValue Literal => value;

        public override void Evaluate(EContext context)
        {
            ReturnValueToExpression(context, value);
        }

        protected override IType TypeCheckHook(CContext context)
        {
            return value.Type;
        }

        public override void ToSource(CSContext context)
        {
            value.ToSource(context);
        }
    }
}
