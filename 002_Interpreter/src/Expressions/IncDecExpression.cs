/*
 * Evaluates ++ and -- on a variable. It reuses UnaryExpression's type check but evaluates the
 * operand as a reference: the operator receives a VariableReferenceValue, reads it and stores the
 * new value back. Postfix forms get their own source interval and write operand then operator.
 */
using Interpreter.Compilation;
using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.Expressions.Operators;
using Interpreter.State.Values;

namespace Interpreter.Expressions
{
    internal class IncDecExpression : UnaryExpression
    {
        public IncDecExpression(UnaryOperator theOperator, IExpression operand) 
            : base(theOperator, operand)
        {
            // For postfix the operator follows the operand in the text, so the interval runs from
            // the operand to the operator instead of the base's operator-to-operand span.
            if (theOperator is PostIncDecOperator)
            {
                this.SourceInterval = new Common.Documents.TextFileInterval(
                    operand.SourceInterval,
                    theOperator.SourceInterval);
            }
        }

        public override void Evaluate(EContext context)
        {
            ExpressionState exprState = GetState(context);
            // The operand must yield a reference rather than a value, so the operator can write
            // the updated value back into the variable.
            operand.EvaluationTargetType = ExpressionTargetType.Reference;
            switch (exprState.EvaluatingExpressionNumber)
            {
                case 0:
                    context.ExpressionStack.Push(context, operand);
                    break;
                case 1:
                    // The cast relies on the operand having been evaluated as a reference. The
                    // operator's result, the old value for postfix, becomes this expression's
                    // value.
                    ReturnValueToExpression(context,
                        theOperator.Operate(context, (VariableReferenceValue)exprState[0]));
                    break;
            }
        }
        public override void ToSource(CSContext context)
        {
            // Postfix writes the operand before the operator (`x++`); prefix uses the base order
            // (`++x`).
            if (theOperator is PostIncDecOperator)
            {
                operand.ToSource(context);
                theOperator.ToSource(context);
            }
            else
            {
                base.ToSource(context);
            }
        }
    }
}
