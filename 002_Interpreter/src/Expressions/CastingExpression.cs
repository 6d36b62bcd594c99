using Interpreter.CSharp;
using Interpreter.Expressions.Operators;

namespace Interpreter.Expressions
{
    internal class CastingExpression : UnaryExpression
    {
        internal CastingExpression(CastingOperator theOperator, IExpression operand)
            : base(theOperator, operand)
        {
        }

        public override void ToSource(CSContext context)
        {
            // Bracketed whole, so that a member access or .ToString() after it applies to the cast.
            context.Write("( ");
            theOperator.ToSource(context);
            // A space separates the cast operator's text from the operand's text in the output.
            context.Write(" ");
            operand.ToSource(context);
            context.Write(" )");
        }
    }
}
