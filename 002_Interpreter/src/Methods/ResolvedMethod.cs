/*
 * Records the method picked during resolution, whether it matched exactly, and the instance it
 * will run on; both start as false and null until set.
 */
using Interpreter.Methods;
using Interpreter.Objects;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.Methods
{
    class ResolvedMethod
    {
        private AbstractMethod method;

        internal ResolvedMethod(AbstractMethod method)
        {
            this.method = method;
            this.ExactMatch = false;
            this.Instance = null;
        }

        internal AbstractMethod Method
        {
            get { return this.method; }
        }

        internal bool ExactMatch { get; set; }

        internal Instance Instance { get; set; }
    }
}
