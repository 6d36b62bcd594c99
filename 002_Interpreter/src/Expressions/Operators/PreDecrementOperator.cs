/*
 * Supplies the -1 step used by the prefix decrement for each type its base handles, and writes
 * `--` in C#.
 */
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
    internal class PreDecrementOperator : PreIncDecOperator
    {
        internal PreDecrementOperator()
            : base("--")
        { }

        protected override int CalculateInteger(int value)
        {
            unchecked
            {
                // unchecked makes int.MinValue - 1 wrap to int.MaxValue instead of throwing.
                return value - 1;
            }
        }

        protected override long CalculateLong(long value)
        {
            unchecked
            {
                return value - 1;
            }
        }

        protected override double CalculateDouble(double value)
        {
            unchecked
            {
                return value - 1;
            }
        }

        protected override char CalculateCharacter(char value)
        {
            unchecked
            {
                // The explicit test wraps char.MinValue to char.MaxValue and keeps the cast away
                // from a negative int.
                return value == char.MinValue ? char.MaxValue : (char)(value - 1);
            }
        }

        public override int Precedens
        {
            get { return MINUS_MINUS_PRECEDENS; }
        }

        internal override void ToSource(CSContext context)
        {
            context.Write("--");
        }
    }
}
