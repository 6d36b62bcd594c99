/*
 * Defines the "-=" compound assignment by pairing the subtraction operator with its
 * altering-assignment base, and writes "-=" as source.
 */
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators {
	internal class AssignmentSubstractionOperator : AlteringAssignmentOperator {
		public AssignmentSubstractionOperator() : base("-=", new SubstractionOperator()) {
		}

		public override int Precedens {
			get {
				return ASSIGNMENT_SUBSTRACTION_PRECEDENS;
			}
		}

		internal override void ToSource(CSContext context) {
			context.Write("-=");
		}
	}
}
