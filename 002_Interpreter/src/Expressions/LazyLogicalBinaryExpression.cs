/*
 * Evaluates a short-circuiting logical binary expression in stages on the context's expression
 * stack, pushing the right operand only when the left value alone decides nothing.
 */
namespace Interpreter.Expressions
{
    using Interpreter.Execution;
    using Interpreter.Expressions.Operators;
    using Interpreter.State.Values;

    class LazyLogicalBinaryExpression : BinaryExpression
    {
        public LazyLogicalBinaryExpression(
            LazyLogicalBinaryOperator theOperator,
            IExpression leftOperand,
            IExpression rightOperand)
            : base(theOperator, leftOperand, rightOperand)
        {
        }

        public override void Evaluate(EContext context)
        {
            var state = GetState(context);
            // Each call resumes at the stored stage; later stages read operand results from
            // state[0] and state[1].
            switch (state.EvaluatingExpressionNumber)
            {
                case 0:
                    context.ExpressionStack.Push(context, this.leftOperand);
                    break;
                case 1:
                    var value = ((LazyLogicalBinaryOperator)this.theOperator).Operate((IValue)state[0]);
                    // A non-null value settles the result from the left operand alone, skipping
                    // the right.
                    if (value != null) { this.ReturnValueToExpression(context, value); }
                    else { context.ExpressionStack.Push(context, this.rightOperand); }
                    break;
                case 2:
                    // Reached only when the right operand was needed; both values are combined.
                    this.ReturnValueToExpression(context, this.theOperator.Operate(context, (IValue)state[0], (IValue)state[1]));
                    break;
                default:
                    break;
            }
        }
    }
}
