/*
 * Access levels, with Undefined as the first member.
 */
namespace Interpreter.Objects
{
	internal enum AccessType
	{
		Undefined,
		Public,
		Private,
		Protected,
		Package,
		Internal
	}
}
