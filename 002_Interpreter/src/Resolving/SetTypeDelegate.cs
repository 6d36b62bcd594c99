/*
 * Callback that stores a resolved type.
 */
namespace Interpreter.Resolving
{
	using Interpreter.State.Types;

	internal delegate void SetTypeDelegate( IType type );
}
