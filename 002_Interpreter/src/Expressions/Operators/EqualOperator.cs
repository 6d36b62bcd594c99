/*
 * Implements `==`. Type checking goes through the inherited TypeCheckEquals, run-time comparison
 * through CompareOperator.IsEqual, and C# output writes the token unchanged.
 */
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Tokens;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
    internal class EqualOperator : CompareOperator
    {
        internal EqualOperator() : base("==")
        {
        }

        internal override IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression)
        {
            return TypeCheckEquals(context, leftExpression, rightExpression);
        }

        protected override bool Compare(IValue leftOperand, IValue rightOperand)
        {
            // Context is the inherited property, not an argument, because Compare receives only
            // the two operand values.
            return CompareOperator.IsEqual(Context, leftOperand, rightOperand);
        }

        public override int Precedens => EQUAL_PRECEDENS;

        internal override void ToSource(CSContext context)
        {
            context.Write("==");
        }
    }
}
