/*
 * Shared run-time step for postfix ++ and --. The operand is a variable reference; the variable's
 * current value is kept as the result, and the value computed by the subclass's Calculate method
 * for that type is stored back. int, long, double and char use typed helpers; other numerical
 * types go through CalculateOther.
 */
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using CSP = CSharpProxy;

namespace Interpreter.Expressions.Operators
{
    internal abstract class PostIncDecOperator : IncDecOperator
    {
        internal PostIncDecOperator(string text)
            : base(text)
        { }

        internal override IValue Operate(EContext context, IValue operand)
        {
            // IncDecExpression evaluates the operand as a reference, so it arrives here as a
            // VariableReferenceValue.
            VariableReferenceValue variableReferenceValue = (VariableReferenceValue)operand;
            Variable variable = (Variable)variableReferenceValue.Value;

            IValue value = null;
            if (variable.Type is IntegerType)
            {
                int rawValue = (int)variable.GetValue(context).Value;
                // The value read before SetValue is returned: with x = 5, `x++` yields 5 and
                // leaves x at 6.
                value = variable.GetValue(context);
                variable.SetValue(context, PrimitiveValue.Create(IntegerType.Type, CalculateInteger(rawValue)));
            }
            else if (variable.Type is LongType)
            {
                long rawValue = (long)variable.GetValue(context).Value;
                value = variable.GetValue(context);
                variable.SetValue(context, PrimitiveValue.Create(LongType.Type, CalculateLong(rawValue)));
            }
            else if (variable.Type is DoubleType)
            {
                double rawValue = (double)variable.GetValue(context).Value;
                value = variable.GetValue(context);
                variable.SetValue(context, PrimitiveValue.Create(DoubleType.Type, CalculateDouble(rawValue)));
            }
            else if (variable.Type is CharacterType)
            {
                char rawValue = (char)variable.GetValue(context).Value;
                value = variable.GetValue(context);
                variable.SetValue(context, PrimitiveValue.Create(CharacterType.Type, CalculateCharacter(rawValue)));
            }
            else if (variable.Type is NumericalType)
            {
                // Any other numerical type, such as short, is passed to CalculateOther as a boxed
                // value together with its PrimitiveType.
                value = variable.GetValue(context);
                variable.SetValue(context, PrimitiveValue.Create((PrimitiveType)variable.Type, CalculateOther((PrimitiveType)variable.Type, value.Value)));
            }
            // If the type matches none of the branches, nothing is stored and null is returned.
            return value;
        }
    }
}
