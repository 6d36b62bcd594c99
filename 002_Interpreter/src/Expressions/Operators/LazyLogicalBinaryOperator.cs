/*
 * Base for short-circuit logical operators: Operate unboxes the evaluated left operand as bool and
 * lets the subclass hook decide the result from it alone. Containing expressions are built as
 * LazyLogicalBinaryExpression so evaluation can stop early.
 */
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.Expressions.Operators;
using Interpreter.State.Values;
using Interpreter.State.Types;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
    internal abstract class LazyLogicalBinaryOperator: LogicalBinaryOperator
    {
        internal LazyLogicalBinaryOperator(string text): base(text) { }

        internal IValue Operate(IValue leftOperand)
        {
            return OperateHook((bool)leftOperand.Value);
        }

        protected abstract IValue OperateHook(bool value);

        internal override IExpression CreateContainingExpression(IExpression leftOperand, IExpression rightOperand, CContext context)
        {
            return new LazyLogicalBinaryExpression(this, leftOperand, rightOperand);
        }
    }
}
