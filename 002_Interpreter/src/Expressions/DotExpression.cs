/*
 * Handles member access `left.right` in three ways: type checking, step-by-step evaluation, and
 * translation to C#. Type checking checks the left side first. It then records on the compile
 * context how the right side is reached (through super, a class for static access, an instance's
 * class, or the array pseudo-class), checks the right side under that record, and clears it
 * afterwards. Evaluation is resumable and driven by the expression stack. Step 0 pushes the left
 * operand. Step 1 reads the left result from exprState[0], sets context.DotInstance or
 * DotStaticClass and pushes the right operand. Step 2 returns the right result from exprState[1].
 * ToSource sets the same dot flags on the C# context and rewrites array length members into their
 * .NET names.
 */
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Interpreter.CSharp;
using Common;
using Interpreter.Execution;
using Interpreter.Expressions.Operators;
using Interpreter.Methods;
using Interpreter.Objects;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Common.Services;

namespace Interpreter.Expressions
{
    internal class DotExpression : AbstractExpression
    {
        /// <summary>
        /// Only ToSource uses the operator; evaluation and type checking never consult it.
        /// </summary>
        private DotOperator theOperator;
        private IExpression leftOperand;
        private IExpression rightOperand;

        internal DotExpression(DotOperator theOperator, IExpression leftOperand, IExpression rightOperand)
        {
            this.theOperator = theOperator;
            this.leftOperand = leftOperand;
            this.rightOperand = rightOperand;
            // The interval is built from both operands' intervals, so an error on the whole access
            // covers both sides.
            SourceInterval = new Common.Documents.TextFileInterval(
                leftOperand.SourceInterval,
                rightOperand.SourceInterval);
        }

        internal DotExpression(IExpression leftOperand, IExpression rightOperand)
        {
            this.theOperator = new DotOperator();
            this.leftOperand = leftOperand;
            this.rightOperand = rightOperand;
            // This form has no source location, so errors reported against the whole expression
            // carry a null interval.
            SourceInterval = null;
        }

        /// <summary>
        /// Walks down nested right operands only: if the right operand is DotExpression(b, c), the
        /// result is c, the member finally accessed.
        /// </summary>
        internal IExpression RightMostOperand
        {
            get
            {
                if (rightOperand is DotExpression)
                {
                    return ((DotExpression)rightOperand).RightMostOperand;
                }
                else
                {
                    return rightOperand;
                }
            }
        }

        public override bool CanEvaluateToReference()
        {
            // The whole access can be an assignment target exactly when the right operand can,
            // since the right operand names the member being read or written.
            return rightOperand.CanEvaluateToReference();
        }

        public override void Evaluate(EContext context)
        {
            ExpressionState exprState = GetState(context);
            switch (exprState.EvaluatingExpressionNumber)
            {
                case 0:
                    // super has no run-time value, so step 1 is entered directly without
                    // evaluating or pushing the left operand.
                    if (leftOperand is SuperQualifier)
                    {
                        exprState.EvaluatingExpressionNumber = 1;
                        goto case 1;
                    }
                    else
                    {
                        // The left side is always evaluated as a value, even when this expression
                        // is wanted as a reference: only the right member can be the reference
                        // target.
                        leftOperand.EvaluationTargetType = ExpressionTargetType.Value;
                        context.ExpressionStack.Push(context, leftOperand);
                    }
                    break;
                case 1:
                    if (leftOperand is SuperQualifier)
                    {
                        if (rightOperand is VariableExpression || rightOperand is MethodCallExpression)
                        {
                            // A fresh PseudoSuperInstance goes into context.DotInstance, and the
                            // right operand is then evaluated against it.
                            context.DotInstance = new PseudoSuperInstance();
                            // The right operand takes this expression's target type, so `a.x =
                            // ...` makes the right operand produce a reference to x.
                            rightOperand.EvaluationTargetType = evaluationTargetType;
                            context.ExpressionStack.Push(context, rightOperand);
                        }
                    }
                    else if (leftOperand is LiteralClassExpression)
                    {
                        // A class name on the left evaluates to a ClassValue, and its class
                        // becomes the static target for the right operand.
                        context.DotStaticClass = (Class)(exprState[0] as ClassValue).Value;
                        rightOperand.EvaluationTargetType = evaluationTargetType;
                        context.ExpressionStack.Push(context, rightOperand);
                    }
                    else if (leftOperand.Type is Class && (exprState[0] as IObjectReferenceValue).Value == null)
                    {
                        // Reached when the left side is object-typed and its reference holds null;
                        // the error points at the left operand only.
                        RuntimeError error = new RuntimeError();
                        error.Error = new Error(
                            ErrorId.ObjectNullReferenceException,
                            leftOperand.SourceInterval);
                        throw error;
                    }
                    else if (leftOperand.Type is ArrayType && exprState[0] is NullReferenceValue)
                    {
                        // Array nulls are detected by the value's kind (NullReferenceValue), not
                        // by a null Value as for objects.
                        RuntimeError error = new RuntimeError();
                        error.Error = new Error(
                            ErrorId.ArrayNullReferenceException,
                            leftOperand.SourceInterval);
                        throw error;
                    }
                    else if (exprState[0] is ArrayReferenceValue)
                    {
                        // Array members are reached through the array's backing Instance, which
                        // becomes the target for the right operand.
                        ArrayReferenceValue arv = (ArrayReferenceValue)exprState[0];
                        context.DotInstance = arv.Instance;
                        rightOperand.EvaluationTargetType = evaluationTargetType;
                        context.ExpressionStack.Push(context, rightOperand);
                    }
                    else if (rightOperand is VariableExpression || rightOperand is MethodCallExpression)
                    {
                        // The null checks above run first, so a class-typed left value reaching
                        // this cast holds an instance.
                        context.DotInstance = (Instance)((IObjectReferenceValue)exprState[0]).Value;
                        rightOperand.EvaluationTargetType = evaluationTargetType;
                        context.ExpressionStack.Push(context, rightOperand);
                    }
                    break;
                case 2:
                    // Step 2: the right operand's result is the value of the whole dot expression.
                    ReturnValueToExpression(context, (IValue)exprState[1]);
                    break;
            }
        }

        protected override IType TypeCheckHook(CContext context)
        {
            IType type = null;
            // super is not a typed expression, so it skips type checking; every other left operand
            // is checked first.
            if (!(leftOperand is SuperQualifier))
            {
                // Passed by ref, so TypeCheck may replace the left operand node.
                AbstractExpression.TypeCheck(context, ref leftOperand);
            }
            if (leftOperand is SuperQualifier)
            {
                // The dot flags tell the right operand's check where to look up the member:
                // DotSuper for super, DotStaticClass for a literal class name, DotInstanceClass
                // for an object value.
                context.DotSuper = true;
                TypeCheckRightOperand(context);
                type = rightOperand.Type;
            }
            else if (leftOperand.Type is Class)
            {
                Class leftClass = (Class)leftOperand.Type;
                if (leftOperand is LiteralClassExpression)
                {
                    context.DotStaticClass = leftClass;
                }
                else
                {
                    context.DotInstanceClass = leftClass;
                }
                TypeCheckRightOperand(context);
                type = rightOperand.Type;
            }
            else if (leftOperand.Type is ArrayType)
            {
                // Arrays are checked as if they were instances of the ArrayAsClass service, which
                // supplies their members.
                context.DotInstanceClass = ServiceLocator.I.Get<ArrayAsClass>();
                TypeCheckRightOperand(context);
                type = rightOperand.Type;
            }
            else
            {
                // A primitive or erroneous left side gets an error and ErrorPseudoType, which
                // UnaryExpression, for one, takes as a signal to stop checking.
                context.AddEvent(new Error(
                    ErrorId.LeftHandSideOfDotOperationNotArrayOrObject,
                    leftOperand.SourceInterval));
                type = ErrorPseudoType.Type;
            }
            // Runs on every branch, so the dot flags never leak into the next expression checked.
            context.ClearDot();
            return type;
        }

        /// <summary>
        /// Checks the right operand under the flags the caller set, then requires it to be an array
        /// access, variable or method call. Anything else, such as a literal, is reported, but the
        /// caller still takes its type.
        /// </summary>
        private void TypeCheckRightOperand(CContext context)
        {
            AbstractExpression.TypeCheck(context, ref rightOperand);
            if (!(rightOperand is ArrayExpression ||
                rightOperand is VariableExpression ||
                rightOperand is MethodCallExpression))
            {
                context.AddEvent(new Error(
                    ErrorId.RightHandSideOfDotOperationNotVariableOrMethod,
                    rightOperand.SourceInterval));
            }
        }

        public override void ToSource(CSContext context)
        {
            // An interface is written as a C# interface, which has none of Object's methods, so a
            // call that resolves to a method of a class is made on the value cast to the
            // interface's superclass, Object.
            Class leftInterface = leftOperand.Type as Class;
            MethodCallExpression call = rightOperand as MethodCallExpression;
            // Resolution runs only when the left side is interface-typed and the right side is a
            // method call; in every other case resolved stays null and the left operand is written
            // unchanged.
            ResolvedMethod resolved = leftInterface != null && leftInterface.IsInterface && call != null ? leftInterface.ResolveMethod(call.Name, call.ActualParameters, false) : null;
            if (resolved != null && !resolved.Method.Class.IsInterface)
            {
                // The parentheses wrap the cast so that the following dot applies to the cast
                // value, not to the operand inside the cast.
                context.Write("( ");
                CSUtils.CastToSource(context, leftInterface.SuperClass, leftOperand);
                context.Write(" )");
            }
            else
            {
                leftOperand.ToSource(context);
            }
            theOperator.ToSource(context);
            // The same dot flags as in TypeCheckHook are set on the C# context before the right
            // operand is written.
            if (leftOperand is SuperQualifier)
            {
                context.DotSuper = true;
            }
            else if (leftOperand.Type is Class)
            {
                Class leftClass = (Class)leftOperand.Type;
                if (leftOperand is LiteralClassExpression)
                {
                    context.DotStaticClass = leftClass;
                }
                else
                {
                    context.DotInstanceClass = leftClass;
                }
            }
            else if (leftOperand.Type is ArrayType)
            {
                // Array members map onto .NET names: length becomes Length (GetLength(0) for a
                // multi-dimensional array, whose length is its first dimension's), and
                // getLength(n) becomes GetLength(n).
                if (rightOperand is VariableExpression)
                {
                    VariableExpression v = (VariableExpression)rightOperand;
                    if (v.Name.Text == "length")
                    {
                        context.Write(((ArrayType)leftOperand.Type).Dimensions > 1 ? "GetLength( 0 )" : "Length");
                        // Returning skips rightOperand.ToSource, because the .NET member has
                        // already been written.
                        return;
                    }
                }
                else if (rightOperand is MethodCallExpression)
                {
                    MethodCallExpression mce = (MethodCallExpression)rightOperand;
                    // Only the one-argument getLength form is mapped; any other call falls through
                    // to the normal translation.
                    if (mce.Name.Text == "getLength" && mce.ActualParameters.Count == 1)
                    {
                        context.Write("GetLength(");
                        mce.ToSourceActualParameters(context);
                        context.Write(")");
                        return;
                    }
                }
            }
            rightOperand.ToSource(context);
        }
    }
}
