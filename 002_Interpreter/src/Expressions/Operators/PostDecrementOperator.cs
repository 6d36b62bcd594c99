/*
 * Supplies the decrement step for each type that the post-increment and post-decrement base class
 * supports. The char case wraps from the lowest value to the highest.
 */
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
    internal class PostDecrementOperator : PostIncDecOperator
    {
        internal PostDecrementOperator()
            : base("--")
        {
        }

        override protected int CalculateInteger(int value)
        {
            return value - 1;
        }

        override protected long CalculateLong(long value)
        {
            return value - 1;
        }

        override protected double CalculateDouble(double value)
        {
            return value - 1;
        }

        override protected char CalculateCharacter(char value)
        {
            // This explicit branch makes 0 wrap to char.MaxValue without relying on unchecked char
            // arithmetic.
            if (value != char.MinValue)
            {
                return (char)(value - 1);
            }
            else
            {
                return char.MaxValue;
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
