/*
 * The single-bar logical OR, which combines two boolean results and is written as "|" in C#.
 */
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
  {
//==================================================================================================
internal class OrOperator : LogicalBinaryOperator
//==================================================================================================
{
//--------------------------------------------------------------------------------------------------
// Methods
//--------------------------------------------------------------------------------------------------

    public OrOperator()
        : base("|")
      {
      }
//..................................................................................................
    protected override bool LogicalOperation( bool leftValue, bool rightValue )
      {
        // Both values arrive already evaluated, so the short-circuit of || here skips no
        // interpreted code.
        return ( leftValue || rightValue );
      }
//..................................................................................................
    public override int Precedens
      {
        get
          {
            // Uses the single-bar constant, which is kept apart from the precedence of ||.
            return SINGLE_OR_PRECEDENS;
          }
      }
//..................................................................................................
    internal override void ToSource( CSContext context )
      {
        // In C#, | on bools evaluates both sides, which matches this operator receiving both
        // values.
        context.Write( "|" );
      }
  }
}
