/*
 * An Instance built only by the base constructor: a random hash, with no class or fields.
 */
using Interpreter.State.Values;
using Interpreter.Expressions;
using Interpreter.Execution;

namespace Interpreter.Objects
{
	internal class PseudoSuperInstance : Instance
	{
		internal PseudoSuperInstance()
			: base()
		{
		}
	}
}
