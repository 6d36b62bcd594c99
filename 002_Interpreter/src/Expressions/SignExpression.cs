/*
 * Writes a signed unary expression as C# source, optionally wrapped in a narrowing cast.
 */
using Interpreter.CSharp;

namespace Interpreter.Expressions
{
    internal class SignExpression : UnaryExpression
    {
        internal SignExpression(Operators.SignOperator signOperator, IExpression expression): base(signOperator, expression) {

        }

        public override void ToSource(CSContext context)
        {
            // Keeps the sign apart from whatever text came before it.
            context.Write(" ");
            bool narrowed = NarrowingCastToSource(context);
            base.ToSource(context);
            // Closes the parenthesis only if the cast helper reported writing one.
            if (narrowed)
                context.Write(" )");
        }
    }
}
