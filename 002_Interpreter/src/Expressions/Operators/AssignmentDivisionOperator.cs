/*
 * Defines the /= operator by giving its symbol and a DivisionOperator to the
 * AlteringAssignmentOperator base, and supplies its precedence and source text.
 */
namespace Interpreter.Expressions.Operators
{
    using Interpreter.CSharp;

    internal class AssignmentDivisionOperator : AlteringAssignmentOperator
    {
        public AssignmentDivisionOperator()
            :
            base("/=", new DivisionOperator())
        {
            // empty
        }

        public override int Precedens
        {
            get { return ASSIGNMENT_DIVISION_PRECEDENS; }
        }

        internal override void ToSource(CSContext context)
        {
            context.Write("/=");
        }
    }
}
