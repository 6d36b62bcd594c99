/*
 * Declares a base for native methods that compute a value directly from context and parameters.
 */
using System.Collections.Generic;
using Interpreter.Execution;
using Interpreter.State.Values;

namespace Interpreter.Native
{
    abstract class AbstractNativeMethodImplementation: NativeMethodImplementation
    {
        public abstract IValue InvokeImmediately(EContext context, List<IValue> parameters);
    }
}
