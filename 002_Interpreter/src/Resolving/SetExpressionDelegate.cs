/*
 * Callback that stores a resolved expression.
 */
namespace Interpreter.Resolving
{
	using Interpreter.Expressions;

	internal delegate void SetExpressionDelegate( IExpression expression );
}
