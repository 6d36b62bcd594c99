using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.CSharp;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Common.Documents;

namespace Interpreter.Expressions.Operators
{
    /// <summary>
    /// A prefix cast "(T)x"; the result type is T. A cast between boolean and any other type is
    /// refused; other conversions happen at run time.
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
            // The same rule as in TypeUtils.CanCastToType.
            if ((type is BooleanType) ^ (operand.Type is BooleanType))
            {
                Error error = new Error(ErrorId.CastFailed, new TextFileInterval(this.SourceInterval, operand.SourceInterval));
                error.AddDetail(operand.Type.Text);
                error.AddDetail(type.Text);
                context.AddEvent(error);
                return ErrorPseudoType.Type;
            }
            return type;
        }

        public override int Precedens => CASTING_PRECEDENS;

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
