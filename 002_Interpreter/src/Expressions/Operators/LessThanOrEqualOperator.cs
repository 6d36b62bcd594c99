/*
 * Implements "<=" as a comparison, which shares its type rules with the other ordering operators
 * and evaluates through the base class's IsLessThanOrEqual.
 */
using Interpreter.Expressions;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
  {
//==================================================================================================
internal class LessThanOrEqualOperator : CompareOperator
//==================================================================================================
{
    //--------------------------------------------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------------------------------------------

    internal LessThanOrEqualOperator()
        : base("<=")
    {
    }
    //..................................................................................................

    internal override IType TypeCheck(
        CContext context,
        IExpression leftExpression, IExpression rightExpression
    )
    {
        // The same check as for the greater-than and less-than operators, so operand types must
        // suit an ordering comparison.
        return TypeCheckGreaterLess(context, leftExpression, rightExpression);
    }

    protected override bool Compare(IValue leftOperand,
                                    IValue rightOperand)
    {
        // Context is the base class's execution context and is passed on for comparing the two
        // evaluated values.
        return IsLessThanOrEqual(Context, leftOperand, rightOperand);
    }

    public override int Precedens
    {
        get { return LESS_THAN_OR_EQUAL_PRECEDENS; }
    }

    internal override void ToSource(CSContext context)
    {
        // Written unchanged, since C# uses the same symbol.
        context.Write("<=");
    }
}
}
