/*
 * Pairs a class with a list of variables; the list itself is returned, so callers add and remove
 * variables on it directly.
 */
using System.Collections.Generic;
using Interpreter.State.Variables;

namespace Interpreter.Objects {
	internal class VariableFrame {
		private Class theClass;
		private List<Variable> variables;

		internal VariableFrame(Class theClass) {
			this.theClass = theClass;
			variables = new List<Variable>();
		}

		internal Class Class {
			get { return theClass; }
		}

		internal List<Variable> Variables {
			get { return variables; }
		}
	}
}
