/*
 * Supplies the +1 step used by the postfix increment for each type that PostIncDecOperator
 * handles, and writes `++` in C#.
 */
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
    internal class PostIncrementOperator : PostIncDecOperator
    {
        internal PostIncrementOperator()
            : base("++")
        { }

        protected override int CalculateInteger(int value)
        {
            // unchecked makes int.MaxValue + 1 wrap to int.MinValue instead of throwing, even in a
            // checked build.
            unchecked
            {
                return value + 1;
            }
        }

        protected override long CalculateLong(long value)
        {
            unchecked
            {
                return value + 1;
            }
        }

        protected override double CalculateDouble(double value)
        {
            unchecked
            {
                return value + 1;
            }
        }

        protected override char CalculateCharacter(char value)
        {
            unchecked
            {
                // char arithmetic yields an int, so the wrap is done by hand: char.MaxValue
                // becomes char.MinValue.
                return value == char.MaxValue ? char.MinValue : (char)(value + 1);
            }
        }

        public override int Precedens
        {
            get { return PLUS_PLUS_PRECEDENS; }
        }

        internal override void ToSource(CSContext context)
        {
            context.Write("++");
        }
    }
}
