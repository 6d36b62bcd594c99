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

        /// <summary>
        /// The operand must be a reference to a variable. The value read before the update is
        /// returned, which gives postfix semantics.
        /// </summary>
        internal override IValue Operate(EContext context, IValue operand)
        {
            VariableReferenceValue variableReferenceValue = (VariableReferenceValue)operand;
            Variable variable = (Variable)variableReferenceValue.Value;

            IValue value = null;
            if (variable.Type is IntegerType)
            {
                int value1 = (int)variable.GetValue(context).Value;
                value = variable.GetValue(context);
                variable.SetValue(context, PrimitiveValue.Create(IntegerType.Type, CalculateInteger(value1)));
            }
            else if (variable.Type is LongType)
            {
                long value1 = (long)variable.GetValue(context).Value;
                value = variable.GetValue(context);
                variable.SetValue(context, PrimitiveValue.Create(LongType.Type, CalculateLong(value1)));
            }
            else if (variable.Type is DoubleType)
            {
                double value1 = (double)variable.GetValue(context).Value;
                value = variable.GetValue(context);
                variable.SetValue(context, PrimitiveValue.Create(DoubleType.Type, CalculateDouble(value1)));
            }
            else if (variable.Type is CharacterType)
            {
                char value1 = (char)variable.GetValue(context).Value;
                value = variable.GetValue(context);
                variable.SetValue(context, PrimitiveValue.Create(CharacterType.Type, CalculateCharacter(value1)));
            }
            else if (variable.Type is NumericalType)
            {
                value = variable.GetValue(context);
                variable.SetValue(context, PrimitiveValue.Create((PrimitiveType)variable.Type, CalculateOther((PrimitiveType)variable.Type, value.Value)));
            }
            return value;
        }
    }
}
