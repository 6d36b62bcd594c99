/*
 * Whether an expression should yield a value or a reference, with Undefined as the default member.
 */
namespace Interpreter.Expressions
{
	internal enum ExpressionTargetType
	{
		Undefined,
		Value,
		Reference
	}

}
