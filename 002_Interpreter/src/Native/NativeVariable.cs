/*
 * Base for variables backed by native code, carrying a class name and an owning instance; both
 * start as null until set.
 */
using Interpreter.Execution;
using Interpreter.CSharp;
using Interpreter.State.Types;
using Interpreter.Objects;
using Interpreter.State.Variables;

namespace Interpreter.Native
{
    abstract class NativeVariable : Variable
    {
        internal NativeVariable()
            : base()
        {
            ClassName = null;
            Instance = null;
        }

        internal string ClassName { get; set; }
        internal Instance Instance { get; set; }
    }
}
