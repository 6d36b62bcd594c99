/*
 * Implements logical ^ as a boolean exclusive or, which is true only when exactly one operand is
 * true, and emits ^ back as C#.
 */
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
	class XorOperator : LogicalBinaryOperator
	{
		public XorOperator()
			: base("^")
		{
		}

		protected override bool LogicalOperation(bool leftValue, bool rightValue)
		{
			return (leftValue ^ rightValue);
		}

		#region IOperator Members

		public override int Precedens
		{
			get { return XOR_PRECEDENS; }
		}

		#endregion

		internal override void ToSource(CSContext context)
		{
			context.Write("^");
		}
	}
}
