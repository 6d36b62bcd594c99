/*
 * Parses nothing itself; it evaluates, type-checks and prints a conditional expression of the form
 * condition ? a : b. Evaluation is staged across calls by EvaluatingExpressionNumber. Stage 0
 * pushes the condition, stage 1 reads its boolean from state slot 0 and pushes only the chosen
 * branch, and stage 2 returns that branch's value from slot 1. The branch not taken is never
 * evaluated. Type checking requires a boolean condition and gives the expression the common base
 * type of both branches, or the error pseudo-type when there is none.
 */
namespace Interpreter.Expressions
{
    using System;
    using Common.Documents;
    using Common.Documents.Tokens;
    using Interpreter.Compilation;
    using Interpreter.Compilation.Events;
    using Interpreter.CSharp;
    using Interpreter.Execution;
    using Interpreter.Expressions.Operators;
    using Interpreter.Parsing;
    using Interpreter.State.Types;
    using Interpreter.State.Values;
    using Interpreter.Statements;
    using Interpreter.Tokens;

    internal class TernaryExpression : AbstractExpression
    {
        TernaryOperator theOperator;

        IExpression expression;
        IExpression trueExpression;
        IExpression falseExpression;

        internal TernaryExpression(
            TernaryOperator theOperator,
            IExpression expression,
            IExpression trueExpression,
            IExpression falseExpression)
        {
            this.theOperator = theOperator;

            this.expression = expression;
            this.trueExpression = trueExpression;
            this.falseExpression = falseExpression;

            // The source span runs from the start of the condition to the end of the false branch,
            // so both must be non-null here.
            this.SourceInterval = new TextFileInterval(expression.SourceInterval, falseExpression.SourceInterval);
        }

        public override void Evaluate(EContext context)
        {
            ExpressionState state = this.GetState(context);

            switch (state.EvaluatingExpressionNumber)
            {
                case 0:
                {
                    context.ExpressionStack.Push(context, this.expression);
                    break;
                }
                case 1:
                {
                    // The unboxing relies on the condition yielding a bool; TypeCheckHook reports
                    // any non-boolean condition.
                    bool expressionValue = (bool)((IValue)state[0]).Value;

                    // Whichever branch is pushed, its result lands in slot 1, so stage 2 reads a
                    // single slot regardless of the choice.
                    if (expressionValue == true)
                    {
                        context.ExpressionStack.Push(context, this.trueExpression);
                    }
                    else
                    {
                        context.ExpressionStack.Push(context, this.falseExpression);
                    }
                    break;
                }
                case 2:
                {
                    this.ReturnValueToExpression(context, (IValue)state[1]);
                    break;
                }
            }
        }

        protected override IType TypeCheckHook(CContext context)
        {
            AbstractExpression.TypeCheck(context, ref this.expression);
            
            // A non-boolean condition is reported, but checking goes on so that errors in the
            // branches are still found.
            if (!(this.expression.Type is BooleanType))
            {
                context.AddEvent(
                    new Error(
                        ErrorId.TernaryExpressionExpressionNotBoolean,
                        this.expression.SourceInterval));
            }
            
            AbstractExpression.TypeCheck(context, ref this.trueExpression);
            AbstractExpression.TypeCheck(context, ref this.falseExpression);
            
            // Both branches are type-checked first so their Type values are set; a null result
            // means they share no base type.
            IType commonType = TypeUtils.CommonBaseType(context, this.trueExpression.Type, this.falseExpression.Type);
            
            if (commonType == null)
            {
                context.AddEvent(
                    new Error(
                        ErrorId.TernaryExpressionExpressionsNotCompatible,
                        new TextFileInterval(trueExpression.SourceInterval, falseExpression.SourceInterval)));

                // Returning the error pseudo-type instead of null lets enclosing expressions keep
                // type-checking.
                commonType = Compilation.TypeChecking.ErrorPseudoType.Type;
            }

            return commonType;
        }

        #region To Source

        public override void ToSource(CSContext context)
        {
            // The whole expression is wrapped in parentheses so its grouping survives when the
            // printed form is nested inside other operators.
            context.Write("( ");
            this.expression.ToSource(context);
            context.Write(" ? ");
            this.trueExpression.ToSource(context);
            context.Write(" : ");
            this.falseExpression.ToSource(context);
            context.Write(" )");
        }

        #endregion

    }
}
