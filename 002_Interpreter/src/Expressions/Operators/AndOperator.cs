/*
 * Logical "&" operator: LogicalOperation receives both operand values already computed and yields
 * true only when both are true, e.g. true & false gives false; it writes "&" when C# source is
 * generated.
 */
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State.Values;
using Interpreter.State.Types;

namespace Interpreter.Expressions.Operators
{
	internal class AndOperator : LogicalBinaryOperator
	{
		public AndOperator()
			: base("&")
		{

		}

		protected override bool LogicalOperation(bool leftValue, bool rightValue)
		{
			if (leftValue == true)
			{
				return rightValue;
			}
			return false;
		}

		public override int Precedens
		{
			get { return SINGLE_AND_PRECEDENS; }
		}

        internal override void ToSource(Interpreter.CSharp.CSContext context)
        {
            context.Write("&");
        }
	}
}
