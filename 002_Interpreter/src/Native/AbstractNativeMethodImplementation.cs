using Interpreter.Execution;
using Interpreter.State.Values;

namespace Interpreter.Native
{
    /// <summary>
    /// Adds nothing to NativeMethodImplementation; it only provides a separate type.
    /// </summary>
    class AbstractNativeMethodImplementation: NativeMethodImplementation
    {
    }
}
