/*
 * Defines the %= compound assignment, handing the base class a ModulusOperator as its altering
 * step, and writes "%=" when emitting C# source.
 */
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators {

    internal class AssignmentModulusOperator : AlteringAssignmentOperator {

        public AssignmentModulusOperator () : base ("%=", new ModulusOperator()) {
        }

        public override int Precedens {
            get {
                return ASSIGNMENT_MODULUS_PRECEDENS;
            }
        }
		
		internal override void ToSource (CSContext context) {
            context.Write("%=");
        }

    }

}
