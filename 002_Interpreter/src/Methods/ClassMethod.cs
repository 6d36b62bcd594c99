/*
 * A Method subtype that adds nothing and only passes its class to the base.
 */
using Interpreter.Objects;

namespace Interpreter.Methods {
    internal class ClassMethod : Method {
        public ClassMethod(Class theClass) : base(theClass) { }
    }
}
