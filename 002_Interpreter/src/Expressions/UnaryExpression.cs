/*
 * Base for one-operand expressions. Evaluation pushes the operand, then applies the operator to
 * its value. Type checking defers to the operator unless the operand has already failed. C# output
 * writes the operator before the operand, and subclasses with postfix operators override both the
 * interval and the output order.
 */
using Interpreter.Compilation;
using Interpreter.Compilation.TypeChecking;
using Interpreter.CSharp;
using Common;
using Interpreter.Execution;
using Interpreter.Expressions.Operators;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.Expressions
{
    internal abstract class UnaryExpression : AbstractExpression
    {
        protected UnaryOperator theOperator;
        protected IExpression operand;

        internal UnaryExpression(UnaryOperator theOperator, IExpression operand)
        {
            this.theOperator = theOperator;
            this.operand = operand;
            // The span runs from the operator's start to the operand's end, in the operand's file,
            // which fits a prefix operator.
            this.SourceInterval = new Common.Documents.TextFileInterval(
                operand.SourceInterval.Path,
                theOperator.SourceInterval.Start,
                operand.SourceInterval.End);
        }

        public override void Evaluate(EContext context)
        {
            ExpressionState exprState = GetState(context);
            switch (exprState.EvaluatingExpressionNumber)
            {
                case 0:
                    context.ExpressionStack.Push(context, operand);
                    break;
                case 1:
                    // Step 1 applies the operator to the operand's value from exprState[0] and
                    // returns the result as this expression's value.
                    ReturnValueToExpression(context,
                        theOperator.Operate(context, (IValue)exprState[0]));
                    break;
            }
        }

        protected override IType TypeCheckHook(CContext context)
        {
            // Passed by ref, so TypeCheck may replace the operand node.
            AbstractExpression.TypeCheck(context, ref operand);
            // An operand that already failed yields ErrorPseudoType without asking the operator,
            // so the same fault is not reported again as a bad operand.
            if (operand.Type is ErrorPseudoType)
            {
                return ErrorPseudoType.Type;
            }
            return theOperator.TypeCheck(context, operand);
        }

        public override void ToSource(CSContext context)
        {
            theOperator.ToSource(context);
            operand.ToSource(context);
        }
    }
}
