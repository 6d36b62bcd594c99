using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
    /// <summary>
    /// A prefix cast "(T)x"; the result type is T whatever the operand type, and the conversion
    /// happens at run time.
    /// </summary>
    internal class CastingOperator : UnaryOperator
    {
        private IType type; // type field

        internal CastingOperator(IType type)
            : base("(" + type + ")")
        {
            this.type = type;
        }

        internal override IValue Operate(EContext context, IValue operand)
        {
            // A failed conversion is reported against this operator's source position.
            return TypeUtils.CastValue(type, operand, SourceInterval);
        }

        internal override IType TypeCheck(CContext context, IExpression operand)
        {
            return type;
        }

        public override int Precedens => 12;

        internal override IExpression CreateContainingExpression(IExpression operand)
        {
            return new CastingExpression(this, operand);
        }

        internal override void ToSource(CSContext context)
        {
            context.Write("(");
            type.ToSource(context);
            context.Write(")");
        }
    }
}
