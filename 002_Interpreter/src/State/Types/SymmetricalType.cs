/*
 * Abstract numerical type that adds only a protected constructor.
 */
using Interpreter.State.Values;
using Common;

namespace Interpreter.State.Types {
    internal abstract class SymmetricalType : NumericalType {
		protected SymmetricalType()
			: base() { }
    }
}
