/*
 * Implements || with short-circuiting: OperateHook returns boolean true as soon as the left
 * operand is true, and returns null when it is false so the right operand still has to be
 * evaluated. LogicalOperation gives the full result, so false || true is true.
 */
using System;

using Interpreter.State.Values;
using Interpreter.State.Types;
using Interpreter.Expressions.Operators;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
    internal class LazyOrOperator: LazyLogicalBinaryOperator
    {
        public LazyOrOperator(): base("||") { }

        protected override bool LogicalOperation(bool leftValue, bool rightValue)
        {
            return leftValue ? true : rightValue;
        }

        public override int Precedens
        {
            get { return DOUBLE_OR_PRECEDENS; }
        }

        protected override IValue OperateHook(bool value)
        {
            if (value == true)
            {
                return PrimitiveValue.Create(BooleanType.Type, true);
            }
            return null;
        }

        internal override void ToSource(CSContext context)
        {
            context.Write("||");
        }
    }
}
