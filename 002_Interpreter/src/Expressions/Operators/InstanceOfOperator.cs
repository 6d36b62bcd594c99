/*
 * Implements `instanceof`. When the expression is built, a bare class name on the right is
 * replaced by a literal holding its ClassValue. Type checking requires an object on the left and
 * such a class literal on the right. At run time the result comes from the left object's actual
 * class and IsSubClassOf. In C# the operator is written as `is`.
 */
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Execution;
using Interpreter.CSharp;
using Interpreter.Objects;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.State.Variables;

namespace Interpreter.Expressions.Operators
{
    internal class InstanceOfOperator : BinaryOperator
    {
        internal InstanceOfOperator()
            : base("instanceof")
        { }

        public override int Precedens
        {
            get { return INSTANCE_OF_PRECEDENS; }
        }

        internal override IType TypeCheck(CContext context,
            IExpression leftExpression, IExpression rightExpression)
        {
            // This is the only accepted combination: an object on the left and a class literal on
            // the right. Otherwise each wrong side reports its own error, so both can appear.
            if (leftExpression.Type is Class &&
                rightExpression is LiteralExpression &&
                rightExpression.Type is Class)
            {
                return BooleanType.Type;
            }
            if (!(leftExpression.Type is Class))
            {
                context.AddEvent(new Error(
                    ErrorId.OperandMustBeObjectReference,
                    leftExpression.SourceInterval));
            }
            if (!(rightExpression is LiteralExpression) || !(rightExpression.Type is Class))
            {
                context.AddEvent(new Error(
                    ErrorId.OperandMustBeClass,
                    rightExpression.SourceInterval));
            }
            return ErrorPseudoType.Type;
        }

        internal override IValue Operate(EContext context,
            IValue leftOperand, IValue rightOperand)
        {
            // null is an instance of no class, so the result is false without looking at the right
            // operand.
            if (leftOperand is NullReferenceValue)
            {
                return PrimitiveValue.Create(BooleanType.Type, false);
            }

            ObjectReferenceValue leftReference = (ObjectReferenceValue)leftOperand;
            // The object's run-time class is tested, not the left expression's static type. A
            // variable typed as a superclass but holding a subclass instance is therefore tested
            // as the subclass.
            Class leftClass = (leftReference.Value as Instance).Class;

            ClassValue rightClassValue = (ClassValue)rightOperand;
            Class rightClass = (Class)rightClassValue.Value;

            return PrimitiveValue.Create(BooleanType.Type, leftClass.IsSubClassOf(rightClass));
        }

        internal override IExpression CreateContainingExpression(
            IExpression leftOperand, IExpression rightOperand, CContext context)
        {
            // Only a plain name on the right is converted. Any other right operand is kept and
            // fails the OperandMustBeClass check during type checking.
            if (rightOperand is VariableExpression)
            {
                ClassValue rightClassValue = new ClassValue();
                Class rightClass = context.GetClass((rightOperand as VariableExpression).Name.Text);
                // An unknown name is reported here, and the literal is still built from a
                // ClassValue with no class set.
                if (rightClass == null)
                {
                    Error error = new Error(
                        ErrorId.CouldNotResolveTypeOrClass_WithTypeName,
                        (rightOperand as VariableExpression).Name.SourceInterval);
                    error.AddDetail((rightOperand as VariableExpression).Name.Text);
                    context.AddEvent(error);
                }
                else
                {
                    rightClassValue.SetClass(rightClass);
                }
                rightOperand = new LiteralExpression(rightClassValue);
            }
            return new BinaryExpression(this, leftOperand, rightOperand);
        }

        internal override void ToSource(CSContext context)
        {
            context.Write("is");
        }
    }
}
