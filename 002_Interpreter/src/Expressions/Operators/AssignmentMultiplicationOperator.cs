/*
 * Defines the compound assignment "*=", which passes its symbol and a new MultiplicationOperator
 * to the AlteringAssignmentOperator base.
 */
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Parsing;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
  {
//==================================================================================================
class AssignmentMultiplicationOperator : AlteringAssignmentOperator
//==================================================================================================
  {
//--------------------------------------------------------------------------------------------------
// Methods
//--------------------------------------------------------------------------------------------------

    public AssignmentMultiplicationOperator()
      :base ( "*=", new MultiplicationOperator() )
      {
      }
//..................................................................................................
    public override int Precedens
      { get
          {
            // Its own precedence constant, separate from that of plain multiplication.
            return ASSIGNMENT_MULTIPLICATION_PRECEDENS;
          }
      }
//..................................................................................................
    internal override void ToSource( CSContext context )
      {
        // The same symbol is valid C#, so the translation writes it unchanged.
        context.Write( "*=" );
      }
  }
}
